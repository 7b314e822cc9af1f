/*
 * Holds a tour's tag list and three per-tag callbacks, and builds one TourTagViewModel per tag
 * carrying the same callbacks, so each row reports skips, incidents and scans back to whoever
 * created this list.
 */
using Microsoft.AspNetCore.Components;
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.ViewModels;

public class TourTagListViewModel : BaseViewModel
{

    private string _tagDescriptor = string.Empty;
    public string TagDescriptor
    {
        get => _tagDescriptor;
        set
        {
            // The comparison is ordinal, so a value that differs only in letter case still counts
            // as a change and raises a notification.
            if (string.Equals(_tagDescriptor, value, StringComparison.Ordinal))
            {
                return;
            }

            _tagDescriptor = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Tags and the three callbacks are required, so they must be supplied in an object
    /// initializer; the callbacks are init-only and cannot change afterwards.
    /// </summary>
    public required IEnumerable<Tag> Tags;

    private readonly EventCallback<Tag> _skipTagCallback;
    private readonly EventCallback<Tag> _reportIncidentCallback;
    private readonly EventCallback<Tag> _scannedTagCallback;

    public required EventCallback<Tag> SkipTagCallback
    {
        get => _skipTagCallback;
        init
        {
            // An init with a callback equal to the stored one is a no-op.
            if (EqualityComparer<EventCallback<Tag>>.Default.Equals(_skipTagCallback, value))
            {
                return;
            }

            _skipTagCallback = value;
            OnPropertyChanged();
        }
    }

    public required EventCallback<Tag> ReportIncidentCallback
    {
        get => _reportIncidentCallback;
        init
        {
            if (EqualityComparer<EventCallback<Tag>>.Default.Equals(_reportIncidentCallback, value))
            {
                return;
            }

            _reportIncidentCallback = value;
            OnPropertyChanged();
        }
    }

    public required EventCallback<Tag> ScannedTagCallback
    {
        get => _scannedTagCallback;
        init
        {
            if (EqualityComparer<EventCallback<Tag>>.Default.Equals(_scannedTagCallback, value))
            {
                return;
            }

            _scannedTagCallback = value;
            OnPropertyChanged();
        }
    }

    public TourTagListViewModel() { }

    /// <summary>
    /// Each call returns a new instance and nothing is cached, so a rebuilt row starts with fresh
    /// view-model state.
    /// </summary>
    public TourTagViewModel GetTagViewModel(Tag tag) => new()
    {
        Tag = tag,
        SkipTagCallback = SkipTagCallback,
        ReportIncidentCallback = ReportIncidentCallback,
        ScannedTagCallback = ScannedTagCallback,
    };
}
