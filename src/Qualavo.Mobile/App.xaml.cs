using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Threading.Tasks;
using static Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.Application;
#if __ANDROID__
using Android.Runtime;
#endif

namespace Qualavo.Mobile
{
    public partial class App : Application
    {
        public App(IStatusBarService statusBarService, ILogger<App> logger)
        {
            InitializeComponent();

            // Start the app
            MainPage = new MainPage(statusBarService);

            // Log an unhandled exception
            AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
            {
                logger.LogCritical((Exception)e.ExceptionObject,
                    "Unhandled exception in AppDomain.CurrentDomain.UnhandledException");
            };

            // Log an unobserved task exception
            TaskScheduler.UnobservedTaskException += (sender, e) =>
            {
                logger.LogCritical(e.Exception, "Unobserved task exception in TaskScheduler.UnobservedTaskException");
                e.SetObserved();
            };

#if __ANDROID__
            // Log an unhandled exception
            AndroidEnvironment.UnhandledExceptionRaiser += (sender, args) =>
            {
                logger.LogCritical(args.Exception,
                    "Unhandled exception in Android Environment.");
            };
#endif
            
            // Set keyboard behavior to adjust the window so that the view is not hidden behind the keyboard
            Microsoft.Maui.Controls.Application.Current?.On<Microsoft.Maui.Controls.PlatformConfiguration.Android>()
                        .UseWindowSoftInputModeAdjust(Microsoft.Maui.Controls.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
        }
    }
}
