/*
 * Renders a short free-text question as a single-line text box bound to a string answer. The div
 * gets the answered class once the answer has non-whitespace text. When the answer is invalid, its
 * first validation error is shown below.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions
{
    public class TextTagQuestionComponent : ComponentBase
    {
        [EditorRequired, Parameter]
        public TextTagQuestion TagQuestion { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (TagQuestion.IsVisible)
            {
                builder.OpenElement(0, "div");
                // A null, empty or whitespace-only answer leaves just the question class.
                builder.AddAttribute(1, "class", "question" + (string.IsNullOrWhiteSpace(TagQuestion.Answer.Value) ? "" : " answered"));
                builder.AddContent(2, TagQuestion.QuestionText);
                builder.AddMarkupContent(3, "\r\n        ");
                builder.OpenComponent<TelerikTextBox>(4);
                builder.AddComponentParameter(5, "Class", "mt-2");
                builder.AddComponentParameter(6, "Value", TagQuestion.Answer.Value);
                // Each edit goes straight into Answer.Value.
                builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TagQuestion.Answer.Value = value));
                builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => TagQuestion.Answer.Value));
                builder.CloseComponent();
                // If Errors is null, the label holds only the icon.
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
}
