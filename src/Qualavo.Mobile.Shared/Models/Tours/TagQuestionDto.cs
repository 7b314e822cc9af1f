/*
 * Holds one question or task on a tag, with its completion time, skip reason, status, location,
 * comments and attached files.
 */
using Qualavo.GuardTours.Contract.Model;
using Qualavo.Mobile.Shared.Services;
using System;
using System.Collections.Generic;

namespace Qualavo.Mobile.Shared.Models.Tours
{
    public class TagQuestionDto
    {
        public Guid Id { get; set; }

        public string Description { get; set; } = string.Empty;

        public DateTime CompletionDateLocal { get; set; }

        public string SkipReason { get; set; } = string.Empty;

        public TagQuestionStatus Status { get; set; }

        public LocationInfo LocationInfo { get; set; }

        /// <summary>
        /// A question is answered once CompletionDateLocal differs from DateTime's default or a
        /// non-blank skip reason exists. Tag.IsCompleted depends on this for every question.
        /// </summary>
        public bool IsAnswered => CompletionDateLocal != default || !string.IsNullOrWhiteSpace(SkipReason);

        public string? TaskComments { get; set; }

        public List<(string Name, byte[] Contents)>? TaskFiles { get; set; }

        public List<GuardTours.Contract.GetAvailableToursBySchedule.GetAvailableToursByScheduleResponse.CheckpointTaskFile>? CheckpointTaskFiles { get; set; }
    }
}
