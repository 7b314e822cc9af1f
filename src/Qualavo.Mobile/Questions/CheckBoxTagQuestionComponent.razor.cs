/*
 * Renders a boolean tag question as a clickable row with a status icon and the question text,
 * followed by the first validation error when the answer is invalid. The question counts as
 * skipped when any child question holds a non-blank string answer; it then shows a skipped icon
 * with struck-through text and ignores clicks. Otherwise a click either toggles the answer, when
 * no TaskSelected callback is attached, or passes the question to that callback.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Icons.Tags;
using Qualavo.Mobile.Shared.Models.Tours;
using System.Linq;

namespace Qualavo.Mobile.Questions;

public class CheckBoxTagQuestionComponent : ComponentBase
{
    /// <summary>
    /// Used as a bare attribute name with no value on every element, including the inline error
    /// image markup.
    /// </summary>
    private const string CssScope = "b-5o0jxihj1e";

    [Parameter, EditorRequired]
    public BooleanTagQuestion TagQuestion { get; set; }

    [Parameter]
    public EventCallback<ITagQuestion<bool?>> TaskSelected { get; set; }

    /// <summary>
    /// Only string answers count, so a child answered with true or a date never marks this as
    /// skipped; no children means not skipped.
    /// </summary>
    private bool IsSkipped => TagQuestion.ChildQuestions.Any(cq => !string.IsNullOrWhiteSpace(cq?.AnswerValue as string));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (TagQuestion.IsVisible)
        {
            // A null answer is drawn as unchecked.
            var isChecked = TagQuestion.Answer.Value.GetValueOrDefault();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "question" + (isChecked ? " checkboxSelected" : ""));
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleTagClick));
            builder.AddAttribute(3, CssScope);

            if (IsSkipped)
            {
                builder.OpenComponent<TagIcon>(4);
                builder.AddComponentParameter(5, "TagType", TagIconType.Skipped);
                builder.AddComponentParameter(6, "class", "mt-0 icon-medium");
                builder.CloseComponent();
                builder.AddMarkupContent(7, "\r\n            ");
                builder.OpenElement(8, "s");
                builder.AddAttribute(9, CssScope);
                builder.AddContent(10, TagQuestion.QuestionText);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<TagIcon>(11);
                builder.AddComponentParameter(12, "TagType", isChecked ? TagIconType.Completed : TagIconType.Incomplete);
                builder.AddComponentParameter(13, "class", "mt-0 icon-medium");
                builder.CloseComponent();
                builder.AddMarkupContent(14, "\r\n            ");
                builder.OpenElement(15, "label");
                builder.AddAttribute(16, CssScope);
                builder.AddContent(17, TagQuestion.QuestionText);
                builder.CloseElement();
            }

            // Errors being null leaves the error label with only the image and no text.
            if (!TagQuestion.Answer.IsValid)
            {
                builder.OpenElement(18, "label");
                builder.AddAttribute(19, "class", "error");
                builder.AddAttribute(20, CssScope);
                builder.AddMarkupContent(21, "<img class=\"me-1 align-top\" src=\"images/redX.svg\" " + CssScope + ">");
                builder.AddContent(22, TagQuestion.Answer.Errors?.FirstOrDefault());
                builder.CloseElement();
            }

            builder.CloseElement();
        }
    }

    private void HandleTagClick()
    {
        // Cannot change the tag if it's been skipped.
        if (IsSkipped)
        {
            return;
        }

        // A checkbox outside a tour's task list (e.g. in an incident report) has no task to open: the click changes its answer.
        if (!TaskSelected.HasDelegate)
        {
            // Toggling from null gives true, because null reads as false.
            TagQuestion.Answer.Value = !TagQuestion.Answer.Value.GetValueOrDefault();
            return;
        }

        // The returned task is not awaited, so the click handler finishes before the callback
        // does.
        TaskSelected.InvokeAsync(TagQuestion);
    }
}
