/*
 * Base Blazor component for a view model. After the first render it subscribes to the view model's
 * PropertyChanged and calls Initialize, so the view model starts only once the component is on
 * screen. Each later change re-renders the component unless the property is ignored. Dispose
 * disposes the view model and unsubscribes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.ViewModels;
using System.ComponentModel;

namespace Qualavo.Mobile.Components;

public abstract class BaseVMComponent<T> : ComponentBase, IDisposable
    where T : Qualavo.Mobile.Shared.ViewModels.BaseViewModel
{
    public abstract T ViewModel { get; set; }

    /// <summary>
    /// Defaults to an empty set, so every property change re-renders; subclasses override this to
    /// list names to skip.
    /// </summary>
    public virtual IEnumerable<string> PropertyUpdatesToIgnore => new HashSet<string>();

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            ViewModel.PropertyChanged += HandlePropertyChanged;
            ViewModel.Initialize();
        }
        return base.OnAfterRenderAsync(firstRender);
    }

    protected async void HandlePropertyChanged(object? sender, PropertyChangedEventArgs args)
    {
        if (PropertyUpdatesToIgnore.Contains(args.PropertyName))
        {
            return;
        }
        // InvokeAsync runs StateHasChanged on the component's dispatcher, whatever thread raised
        // the event.
        await InvokeAsync(StateHasChanged);
    }

    public virtual void Dispose()
    {
        ViewModel.Dispose();
        ViewModel.PropertyChanged -= HandlePropertyChanged;
    }
}
