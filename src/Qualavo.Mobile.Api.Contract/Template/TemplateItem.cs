/*
 * One template field: label, default, input value and input type, key, and required flag, plus
 * requirements that each name another key and list the labelled values allowed for it.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

namespace Qualavo.Mobile.Api.Contract.Template;

public class TemplateItem
{
    public string Label { get; set; }

    public string Default { get; set; }

    /// <summary>
    /// Input and Value are typed as object, so they can hold any value and a consumer must check
    /// their runtime type.
    /// </summary>
    public object Input { get; set; }

    public string InputType { get; set; }

    public string Key { get; set; }

    public bool? IsRequired { get; set; }

    public List<Requirement> Requirements { get; set; }

    public class Requirement
    {
        public string Key { get; set; }

        public string Label { get; set; }

        public List<ValueClass> Values { get; set; }

        public class ValueClass
        {
            public string Label { get; set; }

            public object Value { get; set; }
        }
    }
}
