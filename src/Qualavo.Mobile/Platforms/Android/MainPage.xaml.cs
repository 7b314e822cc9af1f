/*
 * Hosts the Blazor web view on Android and keeps the system navigation bar tinted to the status
 * bar service's background colour. Once the native WebView exists, it also sets up the WebView's
 * settings and permission handling. The constructor subscribes to the service's change events and
 * the web view's lifecycle events, so the handlers run later, when those events fire.
 */
using Android.Webkit;
using AndroidX.Activity;
using CommunityToolkit.Maui.Behaviors;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Platform;
using Qualavo.Mobile.Platforms.Android;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile;

public partial class MainPage : ContentPage
{
    private readonly IStatusBarService _statusBarService;

    public MainPage(IStatusBarService statusBarService)
    {
        InitializeComponent();
        _blazorWebView.BlazorWebViewInitializing += BlazorWebViewInitializing;
        _blazorWebView.BlazorWebViewInitialized += BlazorWebViewInitialized;
        BindingContext = statusBarService;
        _statusBarService = statusBarService;
        _statusBarService.PropertyChanged += OnStatusBarChanged;        
    }

    protected virtual void OnStatusBarChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(_statusBarService.BackgroundColor))
        {
            // The MAUI colour is turned into a hex string and parsed again as an Android colour.
            // The null checks skip the update when there is no current activity or window.
            Platform.CurrentActivity?.Window?.SetNavigationBarColor(
                Android.Graphics.Color.ParseColor(_statusBarService.BackgroundColor.ToHex()));
        }
    }

    private void BlazorWebViewInitializing(object sender, BlazorWebViewInitializingEventArgs e)
    {
    }

    private void BlazorWebViewInitialized(object? sender, BlazorWebViewInitializedEventArgs e)
    {
        // The permission-managing client below needs a ComponentActivity, so any other host fails
        // here, at setup.
        if (e.WebView.Context?.GetActivity() is not ComponentActivity componentActivity)
        {
            throw new InvalidOperationException(
                "The permission-managing WebChromeClient requires that the current activity be a 'ComponentActivity'.");
        }

        e.WebView.Settings.JavaScriptEnabled = true;
        e.WebView.Settings.AllowFileAccess = true;
        e.WebView.Settings.MediaPlaybackRequiresUserGesture = false;
        e.WebView.Settings.SetGeolocationEnabled(true);

        // The existing chrome client is wrapped rather than discarded, and the activity is passed
        // in alongside it.
        e.WebView.SetWebChromeClient(new PermissionManagingBlazorWebChromeClient(e.WebView.WebChromeClient, componentActivity));
    }
}
