// Stand-in for CommunityToolkit.Maui.Core.StatusBarStyle (CommunityToolkit.Maui is not served): the style
// (light or dark content) that the app's status bar service holds for the page's status bar behaviour.
namespace CommunityToolkit.Maui.Core;

public enum StatusBarStyle
{
    Default,
    LightContent,
    DarkContent
}
