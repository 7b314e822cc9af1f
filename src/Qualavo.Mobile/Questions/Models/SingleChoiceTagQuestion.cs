/*
 * Models a tag question answered by picking one option. The pick is stored as a nullable integer,
 * and the options are a sequence that starts empty rather than null.
 */
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;

namespace Qualavo.Mobile.Questions.Models;

public class SingleChoiceTagQuestion : BaseTagQuestion<int?>
{
    protected override IEnumerable<IValidationRule<int?>> ValidationRules => new IValidationRule<int?>[]
    {
        new IsNotNullOrEmptyRule<int?>
        {
            ValidationMessage = "Please choose an answer"
        }
    };

    public override Type QuestionComponentType => typeof(SingleChoiceTagQuestionComponent);

    private IEnumerable<AnswerChoice> _possibleAnswers = Array.Empty<AnswerChoice>();
    public IEnumerable<AnswerChoice> PossibleAnswers
    {
        get => _possibleAnswers;
        set
        {
            // Assigning the same instance, or a value its Equals treats as equal, raises no change
            // notification.
            if (Equals(_possibleAnswers, value))
                return;

            _possibleAnswers = value;
            OnPropertyChanged(nameof(PossibleAnswers));
        }
    }

    /// <summary>
    /// Clears the pick to null, which the validation rule then rejects.
    /// </summary>
    public override void ResetAnswer() => Answer.Value = default(int?);
}
