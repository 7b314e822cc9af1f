/*
 * Renders a multiple-choice question as a multi-select over its possible answers, bound two-way to
 * the answer's list of chosen ids. Each change replaces Answer.Value with the list from the
 * control. When the answer is invalid, its first validation error is shown below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions
{
    public class MultipleChoiceTagQuestionComponent : ComponentBase
    {
        [EditorRequired, Parameter]
        public MultipleChoiceTagQuestion TagQuestion { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // A hidden question renders nothing, not even its text.
            if (TagQuestion.IsVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "question");
                builder.AddContent(2, TagQuestion.QuestionText);
                builder.AddMarkupContent(3, "\r\n        ");
                builder.OpenComponent<TelerikMultiSelect<AnswerChoice, int>>(4);
                builder.AddComponentParameter(5, "Class", "mt-2");
                builder.AddComponentParameter(6, "Data", TagQuestion.PossibleAnswers);
                // Items show their Name and are stored by Id, so two picks give Answer.Value a
                // list such as [2, 5].
                builder.AddComponentParameter(7, "TextField", "Name");
                builder.AddComponentParameter(8, "ValueField", "Id");
                builder.AddComponentParameter(9, "Value", TagQuestion.Answer.Value);
                builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => TagQuestion.Answer.Value = value));
                builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<List<int>>>)(() => TagQuestion.Answer.Value));
                builder.CloseComponent();
                // The label sits inside the question div. If Errors is null, the label holds only
                // the icon.
                if (!TagQuestion.Answer.IsValid)
                {
                    builder.OpenElement(12, "label");
                    builder.AddAttribute(13, "class", "error");
                    builder.AddMarkupContent(14, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                    builder.AddContent(15, TagQuestion.Answer.Errors?.FirstOrDefault());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }
    }
}
