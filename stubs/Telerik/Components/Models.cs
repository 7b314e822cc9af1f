// Stand-in for Telerik UI for Blazor: the plain types the app uses with its components.
namespace Telerik.Blazor.Components;

// What TelerikNotification.Show displays.
public class NotificationModel
{
    public string? Text { get; set; }
    public bool Closable { get; set; }
}

public enum NotificationHorizontalPosition
{
    Center
}

// A file picked for upload: its name without and its extension with the leading dot.
public class FileSelectFileInfo
{
    public string? Name { get; set; }
    public string? Extension { get; set; }
}
