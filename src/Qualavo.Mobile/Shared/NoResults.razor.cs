/*
 * Parameters for an empty-result view: a required message and image, plus an optional description
 * and a nullable discover-button flag.
 */
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Shared;

public partial class NoResults : ComponentBase
{
    [EditorRequired, Parameter] public string Message { get; set; }
    [Parameter] public string Description { get; set; }
    [EditorRequired, Parameter] public string Image { get; set; }
    [Parameter] public bool? ShowDiscoverButton { get; set; }
}
