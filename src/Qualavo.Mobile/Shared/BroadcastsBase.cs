/*
 * Shared state and handlers for screens listing audio and video broadcasts. InitializedAsync must
 * run first: it stores the services, loads the PIN info and both lists, and logs rather than
 * throws on failure. The click and playback handlers acknowledge broadcasts through the service.
 * When IsModal is true, acknowledged items are removed from the lists, and once both lists are
 * empty OnAllRequiredBroadcastsAcknowledged is raised. Playing a video creates a training session
 * keyed by the work-order PIN, and progress updates are reported against that session.
 */
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using Qualavo.Mobile.Shared.Extensions;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services;
using Qualavo.Mobile.Shared.Services.Broadcasts;
using Qualavo.Mobile.Shared.Services.Training;

namespace Qualavo.Mobile.Shared;

public class BroadcastsBase : BaseViewModel {
    [Parameter] public EventCallback<bool> OnAllRequiredBroadcastsAcknowledged { get; set; }
    
    /// <summary>
    /// Subclasses override this; it is false by default, so the base never removes items or raises
    /// the completion callback.
    /// </summary>
    protected virtual bool IsModal { get; }
    protected List<AudioBroadcast>? AudioBroadcasts { get; set; } = null!;
    protected List<VideoBroadcast>? VideoBroadcasts { get; set; } = null!;
    protected VideoBroadcast? CurrentVideo { get; set; }
    protected Guid? CurrentTrainingSession { get; set; }
    protected PinInfo? PinInfo { get; set; }

    /// <summary>
    /// These stay null until InitializedAsync runs; the handlers' null checks make calls made
    /// before then do nothing.
    /// </summary>
    private IBroadcastsService? BroadcastsService { get; set; } = null!;
    private IGuardInfoService? GuardInfoService { get; set; } = null!;
    private IGuardTrainingVideoService? TrainingVideoService { get; set; } = null!;

    protected async Task InitializedAsync(IGuardInfoService guardInfoService, IBroadcastsService broadcastsService, IGuardTrainingVideoService trainingVideoService, ILogger<BroadcastsBase> logger) {
        GuardInfoService = guardInfoService;
        BroadcastsService = broadcastsService;
        TrainingVideoService = trainingVideoService;
        try {
            IsBusy = true;
            CurrentVideo = null;
            PinInfo = await guardInfoService.GetPinInfoAsync(false);
            var isModal = IsModal;
            AudioBroadcasts = BroadcastsService.GetAudioBroadcasts(isModal);
            VideoBroadcasts = BroadcastsService.GetVideoBroadcasts(isModal);
            await CheckAllBroadcastsAcknowledged();
        }
        catch (Exception e) {
            logger.LogAdaptive(e, "Failed to initialize broadcasts. {message}", e.Message);
        }
        finally {
            IsBusy = false;
        }

        await base.OnInitializedAsync();
    }

    protected async Task OnAcknowledgeAudioClick(AudioBroadcast audio) {
        audio.IsAcknowledged = true;
        BroadcastsService?.AcknowledgeBroadcast(audio.Id);
        if (IsModal) {
            AudioBroadcasts?.Remove(audio);
            await CheckAllBroadcastsAcknowledged();
        }
    }

    protected async Task CheckAllBroadcastsAcknowledged() {
        // The check passes when both lists are null or empty; e.g. one remaining unacknowledged
        // video keeps the callback from firing.
        if (IsModal && AudioBroadcasts?.Any() != true && VideoBroadcasts?.Any() != true) {
            await OnAllRequiredBroadcastsAcknowledged.InvokeAsync();
        }
    }

    protected async Task OnVideoClick(VideoBroadcast video) {
        CurrentVideo = video;
        if (PinInfo is null || CurrentVideo is null || TrainingVideoService is null) return;
        CurrentTrainingSession = await TrainingVideoService.CreateTrainingVideoSessionAsync(PinInfo.WorkOrderPin, CurrentVideo.Title);
        // Without a session, the selection is cleared; UpdateVideoProgress likewise does nothing
        // when there is no session.
        if (CurrentTrainingSession is null)
            CurrentVideo = null;
    }

    protected async Task OnVideoEnded(string videoId) {
        BroadcastsService?.AcknowledgeBroadcast(videoId);
        if (IsModal) {
            if (CurrentVideo is not null) VideoBroadcasts?.Remove(CurrentVideo);
            CurrentVideo = null;
            await CheckAllBroadcastsAcknowledged();
        }
    }

    protected async Task OnCloseClick() {
        CurrentVideo = null;
        // This calls the component's OnInitializedAsync, which a subclass can override to reload
        // the lists through InitializedAsync.
        await OnInitializedAsync();
    }

    protected async Task UpdateVideoProgress(double percentageComplete) {
        if (CurrentTrainingSession is null || TrainingVideoService is null) return;
        // The percentage is truncated rather than rounded: 99.9 is sent as 99.
        await TrainingVideoService.UpdateVideoProgressAsync(CurrentTrainingSession.Value, (int)percentageComplete);
    }
}
