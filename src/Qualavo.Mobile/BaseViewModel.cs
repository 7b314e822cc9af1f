/*
 * Blazor component base that also raises INotifyPropertyChanged events. IsBusy and Set<T> raise
 * PropertyChanged only when the stored value actually changes, while the other helpers raise it
 * every time they are called.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.AspNetCore.Components;

namespace Qualavo.Mobile;

public class BaseViewModel : ComponentBase, INotifyPropertyChanged {
    private bool _isBusy;

    public event PropertyChangedEventHandler? PropertyChanged;

    protected bool IsBusy {
        get => _isBusy;
        set {
            if (_isBusy == value) return;
            _isBusy = value;
            OnPropertyChanged();
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null) {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void NotifyPropertyChanged([CallerMemberName] string? propertyName = null) => OnPropertyChanged(propertyName);

    protected void SetProperty(string propertyName) => OnPropertyChanged(propertyName);

    /// <summary>
    /// Returns false and raises nothing when the default comparer finds the values equal, so
    /// callers can skip dependent work; e.g. Set(ref _x, 5, "X") with _x already 5 returns false.
    /// </summary>
    protected bool Set<T>(ref T field, T value, string propertyName) {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
