using CommunityToolkit.Mvvm.ComponentModel;
using PropertyChanged;

namespace Qualavo.Mobile.Shared.Services;

/// <summary>
/// App-wide state the view models watch: whether a guard is logged in and the environment chosen in a QA session.
/// </summary>
[DoNotNotify]
public partial class ApplicationStateService : ObservableObject
{
    /// <summary>
    /// Change notifications come from the generated properties. [DoNotNotify] keeps the class out
    /// of PropertyChanged weaving.
    /// </summary>
    [ObservableProperty]
    private bool _isLoggedIn;

    [ObservableProperty]
    private string? _selectedEnvironment;
}
