/*
 * Renders a single-choice question as its text, and when the answer is invalid, its first
 * validation error. No input control is emitted here, so this component never changes the answer.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;

namespace Qualavo.Mobile.Questions
{
    public class SingleChoiceTagQuestionComponent : ComponentBase
    {
        [EditorRequired, Parameter]
        public SingleChoiceTagQuestion TagQuestion { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A hidden question renders nothing.
            if (TagQuestion.IsVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "question");
                builder.AddContent(2, TagQuestion.QuestionText);
                // The error label sits inside the question div, directly after the text. If Errors
                // is null, it holds only the icon.
                if (!TagQuestion.Answer.IsValid)
                {
                    builder.OpenElement(3, "label");
                    builder.AddAttribute(4, "class", "error");
                    builder.AddMarkupContent(5, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                    builder.AddContent(6, TagQuestion.Answer.Errors?.FirstOrDefault());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
