/*
 * Base for view models that mirror network connectivity and login state from shared services. The
 * constructor only stores the services. Initialize attaches the handlers and samples IsConnected,
 * and Dispose detaches them, so subclasses must call the two in pairs.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Shared.ViewModels;

public partial class BaseConnectivityViewModel : BaseViewModel
{
	protected readonly ApplicationStateService _appStateService;
	protected readonly IConnectivityService _connectivityService;

	public BaseConnectivityViewModel(ApplicationStateService appStateService, IConnectivityService connectivityService)
	{
		IsBusy = false;

		_appStateService = appStateService;
		_connectivityService = connectivityService;
	}

	public override void Initialize()
	{
		_connectivityService.ConnectivityChanged += OnConnectivityChanged;
		// Recovery and ordinary changes both re-read IsConnected rather than relying on event
		// data.
		_connectivityService.ConnectivityRecovered += OnConnectivityChanged;
		_appStateService.PropertyChanged += OnApplicationStateChanged;

		IsConnected = _connectivityService.IsConnected;
	}

	protected virtual void OnApplicationStateChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ApplicationStateService.IsLoggedIn))
		{
			// IsLoggedIn is copied only when the service reports a change to it, so it stays false
			// after Initialize until such a notification arrives.
			IsLoggedIn = _appStateService.IsLoggedIn;
		}
	}

	private void OnConnectivityChanged()
	{
		IsConnected = _connectivityService.IsConnected;
	}

	public override void Dispose()
	{
		_connectivityService.ConnectivityChanged -= OnConnectivityChanged;
		_connectivityService.ConnectivityRecovered -= OnConnectivityChanged;
		_appStateService.PropertyChanged -= OnApplicationStateChanged;
	}

	private bool _isBusy;

	public bool IsBusy
	{
		get => _isBusy;
		set
		{
			// Skips the notification when the value is unchanged.
			if (_isBusy == value)
				return;

			_isBusy = value;
			OnPropertyChanged(nameof(IsBusy));
		}
	}

	[ObservableProperty] private bool _isConnected;

	[ObservableProperty] private bool _isLoggedIn;
}
