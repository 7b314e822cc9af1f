/*
 * Builds audio and video broadcast lists from the broadcasts in the cached PIN info response,
 * marking each as acknowledged by matching it against acknowledgements kept in storage. An audio
 * broadcast counts as acknowledged once a stored acknowledgement with its id has a date; a video
 * with a positive RequiredIntervalDays needs an acknowledgement newer than that many days.
 * GetIncompleteBroadcasts filters both lists and then prunes stored acknowledgements whose
 * broadcasts are gone from the cache. AcknowledgeBroadcast stores a new acknowledgement stamped
 * with local time.
 */
using Qualavo.Mobile.Api.Contract.IvrWeb;
using Qualavo.Mobile.Shared.Models;
using Qualavo.Mobile.Shared.Services.Interfaces;
using System.Collections.Generic;

namespace Qualavo.Mobile.Shared.Services.Broadcasts;

public class BroadcastsService : IBroadcastsService
{
    private readonly IStorageService _storageService;

    public BroadcastsService(IStorageService storageService)
    {
        _storageService = storageService;
    }
    
    /// <summary>
    /// Both lists are materialised by ToList before ClearStaleAcknowledgements runs, so pruning
    /// cannot change what this call returns.
    /// </summary>
    public (List<AudioBroadcast> audioBroadcasts, List<VideoBroadcast> videoBroadcasts) GetIncompleteBroadcasts()
    {
        var incompleteAudioBroadcasts = GetAudioBroadcasts(true);
        var incompleteVideoBroadcasts = GetVideoBroadcasts(true);

        ClearStaleAcknowledgements();

        return (incompleteAudioBroadcasts, incompleteVideoBroadcasts);
    }

    public List<AudioBroadcast> GetAudioBroadcasts(bool incompleteOnly = false)
    {
        // Returns an empty list, not null, when no PIN info is cached or it has no audio
        // broadcasts.
        var broadcasts = _storageService.PinInfoResponseCache?.Broadcasts?.AudioBroadcasts;

        if (broadcasts is null)
            return new List<AudioBroadcast>();

        var acknowledgedBroadcasts = _storageService.GetCachedAcknowledgedBroadcasts();

        // If the stored acknowledgements are null, the ?. chain yields null and == true turns that
        // into false, so nothing is marked acknowledged.
        var audioBroadcasts = broadcasts
            .Select(audio => new AudioBroadcast
            {
                Id = audio.Id,
                Message = audio.Message,
                Name = audio.Name,
                IsAcknowledged = acknowledgedBroadcasts?.Any(ackBroadcasts => ackBroadcasts.Id == audio.Id && ackBroadcasts.DateAcknowledged != null) == true
            });

        if (incompleteOnly)
            audioBroadcasts = audioBroadcasts.Where(broadcast => !broadcast.IsAcknowledged);

        // ToList evaluates the deferred Select and Where now, against the acknowledgements read
        // above.
        return audioBroadcasts.ToList();
    }

    public List<VideoBroadcast> GetVideoBroadcasts(bool incompleteOnly = false)
    {
        var broadcasts = _storageService.PinInfoResponseCache?.Broadcasts?.VideoBroadcasts;
        if (broadcasts is null)
            return new List<VideoBroadcast>();

        var acknowledgedBroadcasts = _storageService.GetCachedAcknowledgedBroadcasts();

        var videoBroadcasts = broadcasts
            .Select(video => new VideoBroadcast
            {
                Id = video.Id,
                Required = video.Required,
                RequiredIntervalDays = video.RequiredIntervalDays,
                Title = video.Title,
                Uri = video.Uri,
                IsAcknowledged = acknowledgedBroadcasts?.Any(ackBroadcasts =>
                {
                    // Any tests each stored acknowledgement in turn; a false return for one only
                    // moves on to the next.
                    if (ackBroadcasts.Id == video.Id)
                    {
                        // With a positive interval only a recent acknowledgement counts: for a
                        // 30-day interval, an acknowledgement 31 days old is older than the
                        // cutoff, so it returns false and the video shows as unacknowledged again.
                        if (video.RequiredIntervalDays > 0)
                        {
                            // Uses local DateTime.Now, matching the local time
                            // AcknowledgeBroadcast stamps.
                            var cutoffDate = DateTime.Now.AddDays(-video.RequiredIntervalDays);
                            // A null DateAcknowledged makes this lifted comparison false, so the
                            // lambda falls through to return false.
                            if (cutoffDate < ackBroadcasts.DateAcknowledged)
                                return true;
                        }
                        else
                        {
                            // Zero or negative interval: any dated acknowledgement counts, with no
                            // expiry.
                            return ackBroadcasts.DateAcknowledged != null;
                        }
                    }

                    return false;
                }) == true
            });

        // Incomplete videos must also be Required, so optional videos never appear here even when
        // unacknowledged.
        if (incompleteOnly)
            videoBroadcasts = videoBroadcasts.Where(broadcast => !broadcast.IsAcknowledged && broadcast.Required);

        return videoBroadcasts.ToList();
    }

    public void ClearStaleAcknowledgements()
    {
        var acknowledgedBroadcasts = _storageService.GetCachedAcknowledgedBroadcasts();
        // No stored acknowledgements means nothing to prune.
        if (acknowledgedBroadcasts is null || !acknowledgedBroadcasts.Any())
            return;

        var broadcasts = _storageService.PinInfoResponseCache?.Broadcasts;
        // When the cache has no broadcasts of either kind, or none at all, nothing is cleared, so
        // acknowledgements survive a missing or empty broadcast list.
        if (broadcasts?.AudioBroadcasts?.Any() != true && broadcasts?.VideoBroadcasts?.Any() != true)
            return;

        foreach (var ackBroadcast in acknowledgedBroadcasts)
        {
            // An acknowledgement is cleared only when its id matches no audio and no video
            // broadcast; a null list counts as having no match.
            if ((broadcasts.AudioBroadcasts?.All(b => b.Id != ackBroadcast.Id) ?? true) && (broadcasts.VideoBroadcasts?.All(b => b.Id != ackBroadcast.Id) ?? true))
                _storageService.ClearCachedAcknowledgedBroadcast(ackBroadcast);
        }
    }

    public void AcknowledgeBroadcast(string broadcastId)
        => _storageService.AddAcknowledgedBroadcast(new AcknowledgedBroadcast { Id = broadcastId, DateAcknowledged = DateTime.Now });
}
