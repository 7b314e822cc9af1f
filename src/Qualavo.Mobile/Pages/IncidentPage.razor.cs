/*
 * Blazor page at /Incident that loads incident audio broadcasts through the guard info service and
 * exposes them as AudioBroadcasts. Initialization subscribes to connectivity recovery, then loads
 * once if online. Each later recovery reloads. IsBusy keeps loads from overlapping, and Dispose
 * removes the subscription.
 */
using System.Diagnostics;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Interfaces;

namespace Qualavo.Mobile.Pages;
[Route("/Incident")] 
public partial class IncidentPage : BaseViewModel, IDisposable
{
	[Inject]
	private IConnectivityService ConnectivityService { get; set; }
	[Inject]
	private IDialogService DialogService { get; set; }
	[Inject]
	private ILogger<IncidentPage> Logger { get; set; }
	[Inject]
	private IGuardInfoService GuardInfoService { get; set; }

	private IEnumerable<GetBroadcastMessagesForMobileResponse.AudioBroadcastForMobile>? audioBroadcasts;
	public IEnumerable<GetBroadcastMessagesForMobileResponse.AudioBroadcastForMobile>? AudioBroadcasts
	{
		get => audioBroadcasts;
		set
		{
			// Equals compares the old and new sequences, so assigning the same instance raises no
			// change notification.
			if (Equals(audioBroadcasts, value)) return;
			audioBroadcasts = value;
			OnPropertyChanged();
		}
	}
	protected override async Task OnInitializedAsync()
	{
		var pageLoadStopwatch = Stopwatch.StartNew();
		Logger.LogDebug("{page} initializing", GetType().Name);
		
		// Subscribing before the connectivity check means a page that opens offline still loads
		// once the connection returns.
		this.ConnectivityService.ConnectivityRecovered += RefreshDataHandler;

		if (ConnectivityService.IsConnected)
		{
			await RefreshData();
		}

		await base.OnInitializedAsync();
		Logger.LogDebug("{page} initialization took {ms}ms", GetType().Name, pageLoadStopwatch.ElapsedMilliseconds);
	}

	private async void RefreshDataHandler()
	{
		await RefreshData();
	}

	private async Task RefreshData()
	{
		// An overlapping call returns at once rather than waiting, so a recovery event during a
		// load is dropped.
		if (IsBusy)
			return;
		try
		{
			IsBusy = true;

			if (ConnectivityService.IsConnected)
			{
				(AudioBroadcasts, _) = await GuardInfoService.GetIncidentBroadcasts();
                StateHasChanged();
            }


		}
		catch (Exception ex)
		{
			Logger.LogAdaptive(ex, "Failed to load incident categories. {message}", ex.Message);
			DialogService.Toast("There was an error loading incident categories. Please check your internet connection, log out, and try again.");
		}
		finally
		{
			// Clearing IsBusy even after a failure lets a later recovery retry.
			IsBusy = false;
		}
	}

	public void Dispose()
	{
		this.ConnectivityService.ConnectivityRecovered -= RefreshDataHandler;
	}

}
