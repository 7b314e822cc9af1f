/*
 * Models a tour checkpoint tag whose completion comes from its scan time, its questions and a skip
 * reason, with IsCompleted notified whenever any of those three is reassigned. The location is
 * stored as two numbers but can be read or written as one invariant-culture "latitude,longitude"
 * string. SetScannedTime finds the matching tag in a list and stamps it as scanned.
 */
using Qualavo.GuardTours.Contract.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Qualavo.Mobile.Shared.Models.Tours
{
    [AddINotifyPropertyChangedInterface]
    public class Tag
    {
        public Guid Id { get; set; }

        [AlsoNotifyFor(nameof(IsCompleted))]
        public IList<TagQuestionDto> Questions { get; set; } = new List<TagQuestionDto>();

        [AlsoNotifyFor(nameof(IsCompleted))]
        public DateTime? ScannedTimeLocal { get; set; }

        [AlsoNotifyFor(nameof(IsCompleted))]
        public string? SkipReason { get; set; }

        public string? TagContents { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double? GpsAccuracy { get; set; }

        public TagType TagType { get; set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so a non-blank skip reason completes the tag even when
        /// it is unscanned. An empty question list counts as all answered.
        /// </summary>
        public bool IsCompleted => ScannedTimeLocal.HasValue && Questions.All(q => q.IsAnswered) || !string.IsNullOrWhiteSpace(SkipReason);

        public TagStatus Status { get; set; }

        /// <summary>
        /// The scan location as "latitude,longitude", kept in <see cref="Latitude"/> and <see cref="Longitude"/>.
        /// </summary>
        public string Location
        {
            // A pair of exactly 0,0 reads as an empty string, the same as no location.
            get => Latitude == 0 && Longitude == 0 ? string.Empty : FormattableString.Invariant($"{Latitude},{Longitude}");
            set
            {
                // Null becomes empty, and unparsable or missing parts become 0. For example,
                // "51.5" sets Latitude to 51.5 and Longitude to 0.
                var parts = (value ?? string.Empty).Split(',');
                Latitude = double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude) ? latitude : 0;
                Longitude = parts.Length > 1 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude) ? longitude : 0;
            }
        }

        /// <summary>
        /// Records the scan time and status of the scanned tag in the route's tags.
        /// </summary>
        public static void SetScannedTime(List<Tag> tags, Tag scannedTag)
        {
            // The match needs the id, the contents and the current scan time to equal the passed
            // tag's. First throws if no tag matches, and the stamp uses local time.
            var tag = tags.First(t => t.Id == scannedTag.Id && t.TagContents == scannedTag.TagContents && t.ScannedTimeLocal == scannedTag.ScannedTimeLocal);
            tag.ScannedTimeLocal = DateTime.Now;
            tag.Status = TagStatus.Scanned;
        }
    }
}
