using Qualavo.GuardTours.Contract.Model;
using PropertyChanged;
using System;
using System.Collections.Generic;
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

        public bool IsCompleted => ScannedTimeLocal.HasValue && Questions.All(q => q.IsAnswered) || !string.IsNullOrWhiteSpace(SkipReason);
    }
}
