// Stands in for the MAUI host: where MAUI calls the app's start (MauiProgram), creates MainPage and shows Main in a
// BlazorWebView on wwwroot/index.html, this program registers the same services, serves the app's host page and
// static files on http://127.0.0.1:5080 and runs Main there as an interactive (Blazor Server) root component, with
// the device panel (DevicePanel.razor) beside it. Settings (environment or --name=value): urls, and
// QUALAVO_LOCAL_MOBILE_URL / QUALAVO_LOCAL_GUARDTOURS_URL, the server stand-in's addresses.
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components.Web;
using Qualavo.Mobile;
using Qualavo.Mobile.Shared;
using Qualavo.Stubs.MauiHost;

// Culture is fixed to en-US here, whereas under MAUI it follows the device's language and region
// settings.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");

var wwwroot = typeof(DevicePanel).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppWwwroot").Value!;
var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, WebRootPath = wwwroot });
builder.WebHost.UseStaticWebAssets();
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
if (builder.Configuration["urls"] == null)
    builder.WebHost.UseUrls("http://127.0.0.1:5080");

// The app runs in its local-development environment, whose URLs point at the server stand-in on this machine.
foreach (var (name, url) in new[] { ("QUALAVO_LOCAL_MOBILE_URL", "http://127.0.0.1:5005"), ("QUALAVO_LOCAL_GUARDTOURS_URL", "http://127.0.0.1:50601") })
    Environment.SetEnvironmentVariable(name, builder.Configuration[name] ?? url);
ServiceUrls.SetEnvironment(ServiceUrls.DevEnvironment);

builder.Services.RegisterServices();
builder.Services.AddRazorComponents().AddInteractiveServerComponents(options =>
{
    options.RootComponents.RegisterForJavaScript<Main>("app-main");
    options.RootComponents.RegisterForJavaScript<DevicePanel>("device-panel");
});

var app = builder.Build();

// The BlazorWebView's script becomes Blazor Server's; the bootstrap adds Main where MainPage.xaml's selector ("app")
// points, the device panel beside it, and tells the app it resumes when the page is shown again.
const string Bootstrap = """
    <script src="_framework/blazor.server.js" autostart="false"></script>
    <script>
      Blazor.start().then(async () => {
        const main = document.querySelector('app');
        const panel = document.createElement('div');
        panel.id = 'device-panel';
        main.after(panel);
        await Blazor.rootComponents.add(panel, 'device-panel', {});
        await Blazor.rootComponents.add(main, 'app-main', {});
        document.addEventListener('visibilitychange', () => {
          if (document.visibilityState === 'visible')
            DotNet.invokeMethodAsync('MauiHost', 'Resume');
        });
      });
    </script>
    """;
app.UseStaticFiles();
app.MapBlazorHub();
app.MapFallback(() => Results.Content(Regex.Replace(File.ReadAllText(Path.Combine(wwwroot, "index.html")),
    @"<script\s+src=""_framework/blazor\.webview\.js""[^>]*>\s*</script>", _ => Bootstrap), "text/html"));
app.Run();
