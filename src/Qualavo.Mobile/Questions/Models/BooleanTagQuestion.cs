/*
 * Nullable boolean question whose tag type picks its component: Switch gives the switch component,
 * and any other type gives the checkbox component. When required, the answer must not be null.
 */
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;
using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Questions.Models;

public class BooleanTagQuestion : BaseTagQuestion<bool?>
{
    private BooleanTagType _tagType;

    /// <summary>
    /// Switch is the default, so a question built without arguments renders as a switch.
    /// </summary>
    public BooleanTagQuestion(BooleanTagType tagType = BooleanTagType.Switch)
    {
        _tagType = tagType;
    }

    protected override IEnumerable<IValidationRule<bool?>> ValidationRules => new IValidationRule<bool?>[]
    {
        new IsNotNullOrEmptyRule<bool?>
        {
            ValidationMessage = "Please answer true or false"
        }
    };

    public override Type QuestionComponentType
    {
        get
        {
            return _tagType switch
            {
                BooleanTagType.Switch => typeof(BooleanTagQuestionComponent),
                _ => typeof(CheckBoxTagQuestionComponent),
            };
        }
    }

    public override void ResetAnswer()
    {
        Answer.Value = default;
    }
}
