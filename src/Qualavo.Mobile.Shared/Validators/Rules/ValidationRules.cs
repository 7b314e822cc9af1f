using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.Validators.Rules
{
    // Rules are records so that a question can find and remove a rule equal to one it added.

    /// <summary>Refuses null, blank text and empty lists.</summary>
    public record IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Text is checked before ICollection. Whitespace-only text fails, as does an empty list.
        /// Any other non-null value, such as a number, passes.
        /// </summary>
        public bool Check(T value) => value switch
        {
            null => false,
            string text => !string.IsNullOrWhiteSpace(text),
            ICollection items => items.Count > 0,
            _ => true
        };
    }

    /// <summary>Refuses text with spaces in it.</summary>
    public record DoesNotContainEmptySpaceRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Null passes. Tabs and line breaks count as spaces.
        /// </summary>
        public bool Check(T value) => value?.ToString()?.Any(char.IsWhiteSpace) != true;
    }

    /// <summary>Accepts a 10-digit phone number such as 555-123-4567, (555) 123-4567 or 5551234567.</summary>
    public record PhoneNumberValidationRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// Null is tested as empty text and fails. "555.123.4567" passes; "+1 555 123 4567" fails.
        /// </summary>
        public bool Check(T value) => Regex.IsMatch(value?.ToString() ?? string.Empty, @"^\(?\d{3}\)?[-. ]?\d{3}[-. ]?\d{4}$");
    }

    /// <summary>While the flag is on, its value must not be empty.</summary>
    public record ItemEnabledAndNotEmptyValidationRule<T> : IValidationRule<ValidatableBoolPair<T>>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// With the flag off this always passes. With it on, a value that is null or whose text is
        /// blank fails.
        /// </summary>
        public bool Check(ValidatableBoolPair<T> value) => !value.Item1 || !string.IsNullOrWhiteSpace(value.Item2.Value?.ToString());
    }

    /// <summary>The tour itself is optional ("Associated Tour (Optional)"); once one is chosen, at least one of its checkpoints must be.</summary>
    public record AssociatedTourCheckpointsRequiredRule : IValidationRule<AssociatedTourCheckpoints>
    {
        public string ValidationMessage { get; set; }

        /// <summary>
        /// No selection or no tour passes. A chosen tour with a null or empty checkpoint list
        /// fails.
        /// </summary>
        public bool Check(AssociatedTourCheckpoints value) => value?.TourId == null || value.CheckpointIds?.Any() == true;
    }
}
