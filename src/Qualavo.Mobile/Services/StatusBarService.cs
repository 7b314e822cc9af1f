using CommunityToolkit.Maui.Core;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Graphics;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Services;

/// <summary>
/// Manages the appearance of the system status bar across the application
/// Implemented as ObservableObject to support property change notifications
/// </summary>
public partial class StatusBarService : ObservableObject, IStatusBarService
{
    /// <summary>
    /// Style of the status bar (light or dark)
    /// </summary>
    [ObservableProperty]
    private StatusBarStyle _statusBarStyle;

    /// <summary>
    /// Color of the status bar
    /// </summary>
    [ObservableProperty]
    private Color _statusBarColor = Color.FromArgb("#000000");
    
    /// <summary>
    /// Background color of the status bar
    /// </summary>
    [ObservableProperty]
    private Color _backgroundColor = Color.FromArgb("#000000");
}
