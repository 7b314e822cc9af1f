/*
 * Models a tag question answered by choosing several options. The chosen values are kept as a list
 * of integers, and the selectable options are an observable collection that raises a change
 * notification when it is replaced.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;
using System.Collections.ObjectModel;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Questions.Models;

public class MultipleChoiceTagQuestion : BaseTagQuestion<List<int>>
{
    private ObservableCollection<AnswerChoice> _possibleAnswers;

    public MultipleChoiceTagQuestion()
    {
        // The answer starts as an empty list, but ResetAnswer sets it to null, so the answer can
        // be null after a reset.
        if (Answer.Value == null)
            Answer.Value = new List<int>();
    }

    protected override IEnumerable<IValidationRule<List<int>>> ValidationRules => new IValidationRule<List<int>>[]
    {
        new IsNotNullOrEmptyRule<List<int>>
        {
            ValidationMessage = "Please choose at least answer"
        }
    };

    public override Type QuestionComponentType => typeof(MultipleChoiceTagQuestionComponent);

    public ObservableCollection<AnswerChoice> PossibleAnswers
    {
        get => _possibleAnswers;
        set
        {
            // ObservableCollection compares by reference, so only assigning a different instance
            // notifies.
            if (Equals(_possibleAnswers, value))
                return;

            _possibleAnswers = value;
            OnPropertyChanged(nameof(PossibleAnswers));
        }
    }

    public override void ResetAnswer() => Answer.Value = null;
}
