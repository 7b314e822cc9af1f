// Stand-in for the few Microsoft.Maui.Controls members the app calls: Application.Current.MainPage, Page.DisplayAlert
// (answered by whoever runs the app through Qualavo.Stubs.Maui.DeviceState), DependencyService, the element
// tree that the XAML stand-in (stubs/MauiXamlGenerator) builds, and the element dispatcher.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui.Primitives
{
    public enum LayoutAlignment
    {
        Start,
        Center,
        End,
        Fill
    }
}

namespace Microsoft.Maui.Dispatching
{
    /// <summary>Runs work on the app's main thread (see MainThread).</summary>
    public class Dispatcher
    {
        public Task DispatchAsync(Action action)
        {
            var done = new TaskCompletionSource();
            Microsoft.Maui.ApplicationModel.MainThread.BeginInvokeOnMainThread(() =>
            {
                try { action(); done.SetResult(); }
                catch (Exception ex) { done.SetException(ex); }
            });
            return done.Task;
        }
    }
}

namespace Microsoft.Maui.Controls
{
    public class Element
    {
        public Dispatcher Dispatcher { get; } = new();
    }

    public class View : Element
    {
    }

    public class Layout : View
    {
        public IList<View> Children { get; } = new List<View>();
    }

    public class Grid : Layout
    {
    }

    public class Button : View
    {
        public string? Text { get; set; }

        public event EventHandler? Clicked;

        /// <summary>The button is pressed.</summary>
        public void SendClicked() => Clicked?.Invoke(this, EventArgs.Empty);
    }

    public class Page : Element
    {
        public Task DisplayAlert(string title, string message, string cancel) =>
            Qualavo.Stubs.Maui.DeviceState.ShowAlert(title, message, null, cancel);

        public Task<bool> DisplayAlert(string title, string message, string accept, string cancel) =>
            Qualavo.Stubs.Maui.DeviceState.ShowAlert(title, message, accept, cancel);
    }

    public class Application : Element
    {
        /// <summary>The running app; its main page shows the app (the MAUI host stand-in serves it).</summary>
        public static Application? Current { get; set; } = new() { MainPage = new Page() };

        public Page? MainPage { get; set; }
    }

    public static class DependencyService
    {
        static readonly ConcurrentDictionary<Type, object> Instances = new();
        static readonly ConcurrentDictionary<Type, Type> Implementations = new();

        public static void RegisterSingleton<T>(T instance) where T : class => Instances[typeof(T)] = instance;

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            Implementations[typeof(T)] = typeof(TImpl);
            Instances.TryRemove(typeof(T), out _);
        }

        /// <summary>The registered instance of T, made once from its registered implementation; null when none is registered.</summary>
        public static T? Get<T>() where T : class =>
            (T?)Instances.GetValueOrDefault(typeof(T))
            ?? (Implementations.TryGetValue(typeof(T), out var implementation)
                ? (T)Instances.GetOrAdd(typeof(T), _ => Activator.CreateInstance(implementation)!)
                : null);
    }
}
