/*
 * Renders a single-choice question as a dropdown over PossibleAnswers, binding the whole chosen
 * AnswerChoice to TagQuestion.SelectedAnswer instead of to Answer.Value. The wrapper is marked
 * answered when SelectedAnswer is non-null. The error label reads Answer.IsValid and
 * Answer.Errors, and this component never writes Answer itself. Nothing renders while the question
 * is hidden.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions;

public class DropdownTagQuestionComponent : ComponentBase
{
    [EditorRequired]
    [Parameter]
    public DropdownTagQuestion TagQuestion { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (TagQuestion.IsVisible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "question" + (TagQuestion.SelectedAnswer is null ? "" : " answered"));
            builder.AddContent(2, TagQuestion.QuestionText);
            builder.AddMarkupContent(3, "\r\n        ");
            // Item and value types are both AnswerChoice, so no text or value field is set and the
            // selected item object itself is the bound value.
            builder.OpenComponent<TelerikDropDownList<AnswerChoice, AnswerChoice>>(4);
            builder.AddAttribute(5, "Class", "mt-2");
            builder.AddAttribute(6, "Data", TagQuestion.PossibleAnswers);
            builder.AddAttribute(7, "Value", TagQuestion.SelectedAnswer);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<AnswerChoice>(this, (AnswerChoice value) => TagQuestion.SelectedAnswer = value));
            builder.AddAttribute(9, "ValueExpression", (Expression<Func<AnswerChoice>>)(() => TagQuestion.SelectedAnswer));
            builder.CloseComponent();
            // Only the first error is rendered; an invalid answer with a null or empty Errors
            // shows the icon alone.
            if (!TagQuestion.Answer.IsValid)
            {
                builder.OpenElement(10, "label");
                builder.AddAttribute(11, "class", "error");
                builder.AddMarkupContent(12, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                builder.AddContent(13, TagQuestion.Answer.Errors?.FirstOrDefault());
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
