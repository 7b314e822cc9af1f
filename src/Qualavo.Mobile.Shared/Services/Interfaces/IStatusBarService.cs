/*
 * Holds settable status bar color and style plus a background color, with a PropertyChanged event
 * for observers.
 */
using System.ComponentModel;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Graphics;

namespace Qualavo.Mobile.Shared.Services.Interfaces
{
    public interface IStatusBarService
    {
        Color StatusBarColor { get; set; }
        
        StatusBarStyle StatusBarStyle { get; set; }
        
        Color BackgroundColor { get; set; }

        event PropertyChangedEventHandler PropertyChanged;
    }
}
