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

    private IEnumerable<AnswerChoice> att = Array.Empty<AnswerChoice>();
    public IEnumerable<AnswerChoice> PossibleAnswers
    {
        get => att;
        set
        {
            if (Equals(att, value))
                return;

            att = value;
            OnPropertyChanged(nameof(PossibleAnswers));
        }
    }

    public override void ResetAnswer() => Answer.Value = default(int?);
}
