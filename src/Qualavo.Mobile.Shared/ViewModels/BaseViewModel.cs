/*
 * Observable base whose Initialize and Dispose do nothing unless a subclass overrides them.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Qualavo.Mobile.Shared.ViewModels;

public abstract class BaseViewModel : ObservableObject, IDisposable
{
    public virtual void Initialize()
    {
    }

    public virtual void Dispose()
    {
    }
}
