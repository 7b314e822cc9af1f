/*
 * Accepts two required string parameters, a title and an image.
 */
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile.Shared;

public partial class Picture : ComponentBase
{
   [EditorRequired, Parameter] public string Title { get; set; }
   [EditorRequired, Parameter] public string Image { get; set; }
}
