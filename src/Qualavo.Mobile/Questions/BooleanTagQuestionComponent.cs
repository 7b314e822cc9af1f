/*
 * Renders a yes/no question as a switch bound two-way to the nullable Answer.Value, with the
 * question text above it. When the answer is invalid, the first validation error appears below the
 * switch. Nothing is emitted when the question is hidden, and unlike the other question types no
 * answered class is added.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions;

public class BooleanTagQuestionComponent : ComponentBase
{
    [EditorRequired]
    [Parameter]
    public BooleanTagQuestion TagQuestion { get; set; } = default!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (TagQuestion.IsVisible)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "question");
            builder.AddContent(2, TagQuestion.QuestionText);
            builder.AddMarkupContent(3, "\r\n        ");
            // The switch is typed bool?, so an untouched question keeps null instead of false
            // until the value changes.
            builder.OpenComponent<TelerikSwitch<bool?>>(4);
            builder.AddAttribute(5, "Class", "mt-2");
            builder.AddAttribute(6, "Value", TagQuestion.Answer.Value);
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool?>(this, (bool? value) => TagQuestion.Answer.Value = value));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<bool?>>)(() => TagQuestion.Answer.Value));
            builder.CloseComponent();
            // Only the first error is shown; if Errors is null or empty, the label still shows the
            // icon with no text.
            if (!TagQuestion.Answer.IsValid)
            {
                builder.OpenElement(9, "label");
                builder.AddAttribute(10, "class", "error");
                builder.AddMarkupContent(11, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                builder.AddContent(12, TagQuestion.Answer.Errors?.FirstOrDefault());
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }
}
