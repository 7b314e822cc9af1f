/*
 * Models a tag question answered with a phone number string, validated both as present and as a
 * valid phone number.
 */
using System;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Questions.Models
{
	public class PhoneNumberTagQuestion : BaseTagQuestion<string>
    {
        private readonly string _defaultValue;

        public PhoneNumberTagQuestion(string defaultValue = null)
        {
            // A null default becomes an empty string, so the answer starts non-null and every
            // reset restores that same string.
            Answer.Value = _defaultValue = defaultValue ?? string.Empty;
        }

        protected override IEnumerable<IValidationRule<string>> ValidationRules => new IValidationRule<string>[]
        {
            new IsNotNullOrEmptyRule<string>
            {
                ValidationMessage = "Please answer the question"
            },
            new PhoneNumberValidationRule<string>
            {
                ValidationMessage = "Please enter a valid phone number"
            }
        };

        public override Type QuestionComponentType => typeof(PhoneNumberTagQuestionComponent);

        /// <summary>
        /// Restores the constructor's default rather than clearing to null.
        /// </summary>
        public override void ResetAnswer() => Answer.Value = _defaultValue;
    }
}
