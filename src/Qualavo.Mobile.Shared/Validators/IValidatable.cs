/*
 * Holds validation rules for T, the collected error messages, a Validate call and a settable
 * validity flag.
 */
using System.Collections.Generic;

namespace Qualavo.Mobile.Shared.Validators
{
    public interface IValidatable<T>
    {
        List<IValidationRule<T>> Validations { get; }
        List<string> Errors { get; set; }
        
        bool Validate();
        
        public bool IsValid { get; set; }
    }
}
