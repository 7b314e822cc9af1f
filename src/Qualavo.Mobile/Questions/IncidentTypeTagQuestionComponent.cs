/*
 * Renders an optional two-level incident picker: a category dropdown, and a type dropdown whose
 * choices come from the selected category. OnInitializedAsync puts a selection object into the
 * answer and then loads the categories. The render code reads Answer.Value without null checks, so
 * that step must come first. Picking a category replaces the whole selection, and the type list is
 * derived again on each render from the loaded categories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Api.Contract.Incident;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions
{
    public class IncidentTypeTagQuestionComponent : ComponentBase
    {
        [EditorRequired, Parameter] public IncidentTypeTagQuestion TagQuestion { get; set; } = null!;
        /// <summary>
        /// Null until GetGuardCategories completes, so the first render shows no categories and no
        /// types.
        /// </summary>
        private IEnumerable<IncidentCategoryItem>? IncidentCategories { get; set; }

        /// <summary>
        /// Finds the selected category in the loaded list and returns its Types. No categories, no
        /// selected id, no matching category or null Types all give an empty list. For example,
        /// with categories 3 and 5 loaded, selecting 5 offers the types of 5, while an id of 7
        /// offers none.
        /// </summary>
        private IEnumerable<IncidentTypeItem> IncidentTypes =>
            IncidentCategories != null && TagQuestion?.Answer?.Value?.IncidentCategoryId is not null
                ? IncidentCategories.FirstOrDefault(cat => cat.Id == TagQuestion.Answer.Value.IncidentCategoryId)?.Types as IEnumerable<IncidentTypeItem> ?? Array.Empty<IncidentTypeItem>()
                : Array.Empty<IncidentTypeItem>();

        [Inject] private IGuardInfoService GuardInfoService { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing is rendered when no question is bound or it is hidden.
            if (TagQuestion != null && TagQuestion.IsVisible)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "question" + (TagQuestion.Answer.Value?.IncidentCategoryId.HasValue == true ? " answered" : ""));
                builder.AddMarkupContent(2, "\r\n        Incident category (Optional)\r\n        ");
                builder.OpenComponent<TelerikDropDownList<IncidentCategoryItem, int?>>(3);
                builder.AddComponentParameter(4, "Placeholder", "Select an incident category");
                builder.AddComponentParameter(5, "Class", "mt-2 bg-white mb-1");
                builder.AddComponentParameter(6, "Data", IncidentCategories);
                builder.AddComponentParameter(7, "TextField", "Name");
                builder.AddComponentParameter(8, "ValueField", "Id");
                builder.AddComponentParameter(9, "Value", TagQuestion.Answer.Value.IncidentCategoryId);
                // Builds a new selection instead of changing the old one, which drops any chosen
                // type. Category 3 with type 12 becomes category 5 with no type when 5 is picked.
                // Clearing the category leaves both empty.
                builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => TagQuestion.Answer.Value = new IncidentTypeSelection { IncidentCategoryId = value }));
                builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<int?>>)(() => TagQuestion.Answer.Value.IncidentCategoryId));
                builder.CloseComponent();

                // When the answer is invalid and no type is set, the first error goes under the
                // category dropdown. The matching check below handles the case where a type is
                // set, so the error appears under one dropdown or the other, never both.
                if (!TagQuestion.Answer.IsValid && TagQuestion.Answer.Value?.IncidentTypeId == null)
                {
                    builder.OpenElement(12, "label");
                    builder.AddAttribute(13, "class", "error");
                    builder.AddMarkupContent(14, "<img class=\"me-1\" src=\"images/redX.svg\" style=\"vertical-align: top;\">");
                    builder.AddContent(15, TagQuestion.Answer.Errors?.FirstOrDefault());
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n    ");

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "question" + (TagQuestion.Answer.Value?.IncidentTypeId.HasValue == true ? " answered" : ""));
                builder.AddMarkupContent(19, "\r\n        Incident type (Optional)\r\n        ");
                builder.OpenComponent<TelerikDropDownList<IncidentTypeItem, int?>>(20);
                builder.AddComponentParameter(21, "Placeholder", "Select an incident type");
                builder.AddComponentParameter(22, "Class", "mt-2 bg-white mb-1");
                builder.AddComponentParameter(23, "Data", IncidentTypes);
                builder.AddComponentParameter(24, "TextField", "IncidentType");
                builder.AddComponentParameter(25, "ValueField", "IncidentTypeId");
                // Stays disabled until a category is chosen, which is also when IncidentTypes is
                // empty.
                builder.AddComponentParameter(26, "Enabled", TagQuestion.Answer.Value.IncidentCategoryId.HasValue);
                builder.AddComponentParameter(27, "Value", TagQuestion.Answer.Value.IncidentTypeId);
                // Changes only the type on the existing selection and keeps its category.
                builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => TagQuestion.Answer.Value.IncidentTypeId = value));
                builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<int?>>)(() => TagQuestion.Answer.Value.IncidentTypeId));
                builder.CloseComponent();

                if (!TagQuestion.Answer.IsValid && TagQuestion.Answer.Value.IncidentTypeId != null)
                {
                    builder.OpenElement(30, "label");
                    builder.AddAttribute(31, "class", "error");
                    builder.AddMarkupContent(32, "<img class=\"me-1 align-top\" src=\"images/redX.svg\">");
                    builder.AddContent(33, TagQuestion.Answer.Errors?.FirstOrDefault());
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        protected override async Task OnInitializedAsync()
        {
            // This runs before the first await. When the first render happens while the categories
            // are still loading, Answer.Value is already set.
            if (TagQuestion is not null && TagQuestion.Answer.Value is null)
            {
                TagQuestion.Answer.Value = new IncidentTypeSelection();
            }
            IncidentCategories = await GuardInfoService.GetGuardCategories();
            await base.OnInitializedAsync();
        }
    }
}
