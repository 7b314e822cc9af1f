/*
 * Defines free-text tag questions: a base text question whose answer starts from a default and
 * whose question text can be flagged as a placeholder. A block variant reuses all of that and only
 * swaps the display component.
 */
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Questions.Models
{
    public class TextBlockTagQuestion : TextTagQuestion
    {
        public TextBlockTagQuestion(
            string? defaultValue = null,
            bool shouldUsePlaceholder = false) : base(defaultValue, shouldUsePlaceholder)
        { }

        public override Type QuestionComponentType => typeof(TextBlockTagQuestionComponent);
    }

	public class TextTagQuestion : BaseTagQuestion<string>
	{
		private readonly string _defaultValue;
		public TextTagQuestion(string? defaultValue = null,
			bool shouldUsePlaceholder = false)
		{
			// A null default stays null here, so both the initial answer and resets can be null.
			Answer.Value = _defaultValue = defaultValue;
			IsQuestionTextPlaceholder = shouldUsePlaceholder;
		}

        private bool isQuestionTextPlaceholder;
        public bool IsQuestionTextPlaceholder
        {
			get => isQuestionTextPlaceholder;
			set
            {
				// Notifies only when the flag actually changes.
				if (isQuestionTextPlaceholder == value)
					return;

				isQuestionTextPlaceholder = value;
				OnPropertyChanged(nameof(IsQuestionTextPlaceholder));
			}
        }

		protected override IEnumerable<IValidationRule<string>> ValidationRules => new IValidationRule<string>[]
		{
			new IsNotNullOrEmptyRule<string>
			{
				ValidationMessage = "Please answer the question"
			}
		};

        public override Type QuestionComponentType => typeof(TextTagQuestionComponent);

        public override void ResetAnswer() => Answer.Value = _defaultValue;
	}
}
