/*
 * Holds one value with rules that check it, raising AnswerChanged only when a different value is
 * set.
 */
using System.Collections.Generic;
using System.Linq;

namespace Qualavo.Mobile.Shared.Validators
{
    /// <summary>
    /// A value with its validation rules: validating runs the rules and keeps the messages of the failing ones.
    /// </summary>
    public class ValidatableObject<T> : IValidatable<T>
    {
        private T _value;

        public event EventHandler AnswerChanged;

        public List<IValidationRule<T>> Validations { get; } = new();

        public List<string> Errors { get; set; } = new();

        public bool IsValid { get; set; } = true;

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value))
                {
                    return;
                }

                _value = value;
                AnswerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Validate()
        {
            // Replaces Errors entirely, dropping any added by AddError, and keeps the message of
            // each failing rule in rule order.
            Errors = Validations.Where(v => !v.Check(Value)).Select(v => v.ValidationMessage).ToList();
            IsValid = !Errors.Any();
            return IsValid;
        }

        public void AddError(string errorMessage)
        {
            // The value stays invalid until the next Validate rebuilds Errors.
            Errors.Add(errorMessage);
            IsValid = false;
        }
    }
}
