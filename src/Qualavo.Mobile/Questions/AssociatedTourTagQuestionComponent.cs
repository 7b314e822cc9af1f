/*
 * Renders an optional tour picker and a checkpoint multi-select for an associated-tour answer once
 * tour data has loaded. OnInitializedAsync fetches tours from IToursService, turns each route into
 * a TourChoice with its CheckpointChoice list, makes sure the answer value exists, and restores
 * SelectedTour from any saved TourId. Picking a tour writes TourId through the dropdown binding.
 * RouteIdChanged separately updates SelectedTour and drops chosen checkpoints that are not on that
 * tour. The checkpoint list takes its data from SelectedTour and stays disabled until a tour is
 * set.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Qualavo.Mobile.Questions.Models;
using Qualavo.Mobile.Shared.Models.Tours;
using Qualavo.Mobile.Shared.Services.Interfaces;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Questions;

public class AssociatedTourTagQuestionComponent : ComponentBase
{
    [EditorRequired]
    [Parameter]
    public AssociatedTourTagQuestion TagQuestion { get; set; } = default!;
    [Inject]
    private IToursService ToursService { get; set; } = default!;
    /// <summary>
    /// Filled once in OnInitializedAsync, and the same instance is also assigned to
    /// TagQuestion.Tours.
    /// </summary>
    public ObservableCollection<TourChoice> Tours { get; set; } = new();
    /// <summary>
    /// Supplies the checkpoint list's data and its enabled state; null until a tour is picked or
    /// restored from a saved TourId.
    /// </summary>
    public TourChoice? SelectedTour { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Nothing renders while tours are still loading or when the service returned none, because
        // the empty Tours collection fails this check; the null check on Answer.Value guards the
        // unchecked dereferences below.
        if (TagQuestion is { IsVisible: true } && Tours is not null && Tours.Any() && TagQuestion.Answer.Value is not null)
        {
            // Sequence numbers are fixed literals for each source position so Blazor's diff can
            // match frames across renders; keep them unique and stable when editing.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "question" + (TagQuestion.Answer.Value?.TourId is not null ? " answered" : ""));
            builder.AddMarkupContent(2, "\r\n            Associated Tour (Optional)\r\n            ");
            builder.OpenComponent<TelerikDropDownList<TourChoice, Guid?>>(3);
            builder.AddAttribute(4, "HelpText", "Select a tour");
            builder.AddAttribute(5, "Class", "mt-2 mb-1 bg-white");
            builder.AddAttribute(6, "Data", Tours);
            builder.AddAttribute(7, "TextField", "Name");
            builder.AddAttribute(8, "ValueField", "TourRouteId");
            // OnChange delivers the value as an object, and RouteIdChanged parses it back to a
            // Guid to find the tour; this runs separately from ValueChanged, which stores TourId.
            builder.AddAttribute(9, "OnChange", EventCallback.Factory.Create<object>(this, (object e) => RouteIdChanged(e)));
            builder.AddAttribute(10, "Value", TagQuestion.Answer.Value.TourId);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, (Guid? value) => TagQuestion.Answer.Value.TourId = value));
            builder.AddAttribute(12, "ValueExpression", (Expression<Func<Guid?>>)(() => TagQuestion.Answer.Value.TourId));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n        ");
            // A second question block, a sibling of the tour block, counts as answered only when
            // at least one checkpoint id is selected.
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "question" + (TagQuestion.Answer.Value?.CheckpointIds is not null && TagQuestion.Answer.Value.CheckpointIds.Any() ? " answered" : ""));
            builder.AddMarkupContent(16, "\r\n            Associated Checkpoints\r\n            ");
            builder.OpenComponent<TelerikMultiSelect<CheckpointChoice, Guid>>(17);
            builder.AddAttribute(18, "HelpText", "Select one or more checkpoints");
            builder.AddAttribute(19, "Class", "mt-2 mb-1");
            builder.AddAttribute(20, "Data", SelectedTour?.Checkpoints);
            builder.AddAttribute(21, "TextField", "Name");
            builder.AddAttribute(22, "ValueField", "CheckpointId");
            // With no tour selected, Data is null, so the list is disabled instead of showing
            // nothing to pick.
            builder.AddAttribute(23, "Enabled", SelectedTour is not null);
            builder.AddAttribute(24, "Value", TagQuestion.Answer.Value.CheckpointIds);
            builder.AddAttribute(25, "ValueChanged", EventCallback.Factory.Create<List<Guid>>(this, (List<Guid> value) => TagQuestion.Answer.Value.CheckpointIds = value));
            builder.AddAttribute(26, "ValueExpression", (Expression<Func<List<Guid>>>)(() => TagQuestion.Answer.Value.CheckpointIds));
            builder.CloseComponent();
            // Only the first error is shown, placed under the checkpoint list inside the second
            // block.
            if (!TagQuestion.Answer.IsValid)
            {
                builder.OpenElement(27, "label");
                builder.AddAttribute(28, "class", "error");
                builder.AddMarkupContent(29, "<img class=\"me-1\" src=\"images/redX.svg\" style=\"vertical-align: top;\">");
                builder.AddContent(30, TagQuestion.Answer.Errors?.FirstOrDefault());
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        var tourRoutes = await ToursService.GetToursAsync(false);
        // Created here so the bindings, which dereference Answer.Value without checks, have an
        // object to write into.
        if (TagQuestion.Answer.Value is null)
        {
            TagQuestion.Answer.Value = new AssociatedTourCheckpoints();
        }

        if (tourRoutes is not null)
        {
            foreach (var tourRoute in tourRoutes)
            {
                Tours.Add(new TourChoice
                {
                    TourRouteId = tourRoute.Route.Id,
                    Name = tourRoute.Route.Name,
                    Checkpoints = tourRoute.Route?.Checkpoints?.Select(t => new CheckpointChoice
                    {
                        CheckpointId = t.Id,
                        Name = t.Name ?? string.Empty
                    }).ToList() ?? new List<CheckpointChoice>()
                });
            }

            TagQuestion.Tours = Tours;
        }
        else
        {
            // A null result from the service hides the whole question.
            TagQuestion.IsVisible = false;
        }
        
        // Restores the selection for a saved answer so the checkpoint list is enabled with that
        // tour's checkpoints; an id not found in Tours leaves SelectedTour null.
        if (TagQuestion.Answer.Value.TourId is not null)
            SelectedTour = Tours.FirstOrDefault(t => t.TourRouteId == TagQuestion.Answer.Value.TourId.Value);
        
        await base.OnInitializedAsync();
    }

    private void RouteIdChanged(object e)
    {
        if (Tours is not null &&
            e is not null && 
            Guid.TryParse(e.ToString(), out var tourRouteId))
        {
            SelectedTour = Tours.FirstOrDefault(t => t.TourRouteId == tourRouteId);
            // Keeps only the chosen checkpoints that belong to the new tour: ids [A, B] with the
            // new tour holding [B, C] become [B]. If no tour matches, the list becomes empty, and
            // a null list stays null.
            TagQuestion.Answer.Value.CheckpointIds = TagQuestion.Answer.Value.CheckpointIds?.Where(id => SelectedTour?.Checkpoints.Any(c => c.CheckpointId == id) == true).ToList();
        }
        else
        {
            // A cleared or unparsable value resets the whole answer, dropping both the tour and
            // all checkpoints.
            SelectedTour = null;
            if (TagQuestion != null)
            {
                TagQuestion.Answer.Value = new AssociatedTourCheckpoints();
            }
        }
    }
}
