/*
 * Renders a free-text question as a vertically resizable text area bound to a string answer.
 * Depending on IsQuestionTextPlaceholder, the question text is either the area's placeholder or
 * plain text above it. The div gets the answered class once the answer has non-whitespace text.
 * When the answer is invalid, its first validation error is shown below.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions
{
    public class TextBlockTagQuestionComponent : ComponentBase
    {
        [EditorRequired, Parameter]
        public TextBlockTagQuestion TagQuestion { get; set; } = null!;

        [Parameter]
        public EventCallback<ITagQuestion<bool?>> TaskSelected { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (TagQuestion.IsVisible)
            {
                builder.OpenElement(0, "div");
                // Whitespace-only text such as "  " counts as unanswered.
                builder.AddAttribute(1, "class", "question" + (string.IsNullOrWhiteSpace(TagQuestion.Answer.Value) ? "" : " answered"));
                // Once the user types, the placeholder disappears, so in this branch the question
                // text is only visible while the answer is empty.
                if (TagQuestion.IsQuestionTextPlaceholder)
                {
                    builder.OpenComponent<TelerikTextArea>(2);
                    builder.AddComponentParameter(3, "Class", "mt-2");
                    builder.AddComponentParameter(4, "ResizeMode", (TextAreaResizeMode?)TextAreaResizeMode.Vertical);
                    builder.AddComponentParameter(5, "Placeholder", TagQuestion.QuestionText);
                    builder.AddComponentParameter(6, "Value", TagQuestion.Answer.Value);
                    builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TagQuestion.Answer.Value = value));
                    builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => TagQuestion.Answer.Value));
                    builder.CloseComponent();
                }
                else
                {
                    // This branch uses sequence numbers 9 to 15 and the other uses 2 to 8. When
                    // the mode changes, the renderer builds a new text area instead of reusing the
                    // old one.
                    builder.AddContent(9, TagQuestion.QuestionText);
                    builder.OpenComponent<TelerikTextArea>(10);
                    builder.AddComponentParameter(11, "Class", "mt-2");
                    builder.AddComponentParameter(12, "ResizeMode", (TextAreaResizeMode?)TextAreaResizeMode.Vertical);
                    builder.AddComponentParameter(13, "Value", TagQuestion.Answer.Value);
                    builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TagQuestion.Answer.Value = value));
                    builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => TagQuestion.Answer.Value));
                    builder.CloseComponent();
                }
                // If Errors is null, the label holds only the icon.
                if (!TagQuestion.Answer.IsValid)
                {
                    builder.OpenElement(16, "label");
                    builder.AddAttribute(17, "class", "error");
                    builder.AddMarkupContent(18, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                    builder.AddContent(19, TagQuestion.Answer.Errors?.FirstOrDefault());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
