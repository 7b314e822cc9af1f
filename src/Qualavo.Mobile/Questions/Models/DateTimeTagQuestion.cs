using Qualavo.Mobile.Shared.Validators;
using Qualavo.Mobile.Shared.Validators.Rules;
using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Questions.Models;

public class DateTimeTagQuestion : BaseTagQuestion<DateTime?>
{
    private readonly DateTime? _defaultValue;

    public DateTimeTagQuestion(DateTime? defaultValue = default)
    {
        // Kept so ResetAnswer can restore this starting value instead of clearing it to null.
        Answer.Value = _defaultValue = defaultValue;
    }

    protected override IEnumerable<IValidationRule<DateTime?>> ValidationRules => new IValidationRule<DateTime?>[]
        {
            new IsNotNullOrEmptyRule<DateTime?>
            {
                ValidationMessage = "Please choose a date and time"
            }
        };

    public override Type QuestionComponentType => typeof(DateTimeTagQuestionComponent);

    /// <summary>
    /// Need to convert to unspecified as the API will reject them as they are assumed to be local time
    /// </summary>
    public override object AnswerValue => Answer.Value != null ? DateTime.SpecifyKind(Answer.Value.Value, DateTimeKind.Unspecified) : null;

    public override void ResetAnswer()
    {
        // Returns to the value given at construction, which is null when none was given.
        Answer.Value = _defaultValue;
    }
}
