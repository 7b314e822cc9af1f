using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.ViewModels;

/// <summary>
/// One checkpoint tag of a tour's list, with the list's callbacks to skip it, report an incident at it or scan it.
/// </summary>
public class TourTagViewModel : BaseViewModel
{
    /// <summary>
    /// All four members are required and init-only, so each instance is created complete and never
    /// repointed.
    /// </summary>
    public required Tag Tag { get; init; }

    public required EventCallback<Tag> SkipTagCallback { get; init; }

    public required EventCallback<Tag> ReportIncidentCallback { get; init; }

    public required EventCallback<Tag> ScannedTagCallback { get; init; }
}
