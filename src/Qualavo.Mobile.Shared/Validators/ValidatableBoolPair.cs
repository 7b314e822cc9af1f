using System.Collections.Generic;
using System.Linq;

namespace Qualavo.Mobile.Shared.Validators
{
    /// <summary>
    /// A flag (Item1, e.g. "a takeover is asked for") with the value it enables (Item2), validated together.
    /// </summary>
    public class ValidatableBoolPair<T> : IValidatable<ValidatableBoolPair<T>>
    {
        public bool Item1 { get; set; }

        public ValidatableObject<T> Item2 { get; set; } = new();

        public List<IValidationRule<ValidatableBoolPair<T>>> Validations { get; } = new();

        public List<string> Errors { get; set; } = new();

        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Rules get the whole pair so they can read the flag. Item2's own rules are not run here.
        /// Errors are replaced, not added to.
        /// </summary>
        public bool Validate()
        {
            Errors = Validations.Where(v => !v.Check(this)).Select(v => v.ValidationMessage).ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }
    }
}
