// Stand-in for Telerik UI for Blazor: how a TelerikTextArea may be resized (a CSS resize value).
namespace Telerik.Blazor;

public enum TextAreaResizeMode
{
    Vertical
}
