/*
 * Answer is an IncidentTypeSelection. AnswerValue gives its id as a string, or an empty string
 * when there is no selection or id. Reset assigns a new selection rather than null.
 */
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Validators.Rules;
using Qualavo.Mobile.Shared.Validators;
using System;

namespace Qualavo.Mobile.Questions.Models;

public class IncidentTypeTagQuestion : BaseTagQuestion<IncidentTypeSelection>
{
    public override Type QuestionComponentType => typeof(IncidentTypeTagQuestionComponent);

    public override void ResetAnswer()
    {
        Answer.Value = new IncidentTypeSelection();
    }

    public override object AnswerValue => Answer.Value?.IncidentTypeId.HasValue != true ? string.Empty : Answer.Value.IncidentTypeId.ToString();
}
