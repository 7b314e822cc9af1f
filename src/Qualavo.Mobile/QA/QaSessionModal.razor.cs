/*
 * Modal component whose required view model parameter is set by the parent; it also names one
 * property, SkipRequiredBroadcasts, for the base class's ignore list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile.Components;
using Qualavo.Mobile.Shared.ViewModels;

namespace Qualavo.Mobile.QA;

public partial class QaSessionModal : BaseVMModalComponent<QaSessionModalViewModel>
{
    [Parameter]
    public override required QaSessionModalViewModel ViewModel { get; set; }
    /// <summary>
    /// Expression-bodied, so each read builds a new set.
    /// </summary>
    public override IEnumerable<string> PropertyUpdatesToIgnore => new HashSet<string> { "SkipRequiredBroadcasts" };
}
