// Stand-in for Telerik UI for Blazor (Telerik.SvgIcons): the icons the app shows, as SVG markup drawn for the stand-in.
namespace Telerik.SvgIcons;

public class SvgIcon
{
    public static SvgIcon Circle { get; } = new() { Name = "circle", Content = "<circle cx=\"256\" cy=\"256\" r=\"224\" />" };

    public string Name { get; init; } = string.Empty;
    public string ViewBox { get; init; } = "0 0 512 512";
    public string Content { get; init; } = string.Empty;
}
