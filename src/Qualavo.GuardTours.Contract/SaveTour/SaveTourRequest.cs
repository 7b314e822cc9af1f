/*
 * Save payload for a whole tour: ids, status, local start and end times, the matched expected
 * window, and checkpoint results that hold task results with attached file references. Every local
 * timestamp carries NoTimeZoneDateTimeConverter, so it travels as an offset-free string and parses
 * back as local time. CheckpointResults starts empty, but checkpoint Location, TaskResults and
 * file lists have no initializer and start null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.JsonConverters;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.SaveTour;

public class SaveTourRequest
{
    public Guid TourId { get; set; }
    public int ScheduleId { get; set; }
    public Guid TourRouteId { get; set; }
    public TourStatus Status { get; set; }
    public Guid WorkOrderLineageId { get; set; }
    [JsonConverter(typeof(NoTimeZoneDateTimeConverter))]
    public DateTime StartTimeLocal { get; set; }
    /// <summary>
    /// The converter also serves this nullable property; a JSON null leaves it null.
    /// </summary>
    [JsonConverter(typeof(NoTimeZoneDateTimeConverter))]
    public DateTime? EndTimeLocal { get; set; }
    public ExpectedTours MatchedExpectedTour { get; set; }
    public List<CheckpointResult> CheckpointResults { get; set; } = new();

    public class CheckpointResult
    {
        public Guid Id { get; set; }
        [JsonConverter(typeof(NoTimeZoneDateTimeConverter))]
        public DateTime CheckTimeLocal { get; set; }
        public Location Location { get; set; }
        public bool IsSkipped { get; set; }
        public string SkipReason { get; set; }
        public List<CheckpointTaskResult> TaskResults { get; set; }
    }

    public class CheckpointTaskResult
    {
        public Guid TaskId { get; set; }
        public CheckpointTaskStatus Status { get; set; }
        [JsonConverter(typeof(NoTimeZoneDateTimeConverter))]
        public DateTime CompletionDateLocal { get; set; }
        public string SkipReason { get; set; }
        public string TaskComments { get; set; }
        public List<CheckpointTaskFileRequest> CheckpointTaskFileRequests { get; set; }
    }

    public class CheckpointTaskFileRequest
    {
        public string S3Bucket { get; set; }
        public string S3Key { get; set; }
        public string Filename { get; set; }
        /// <summary>
        /// Carried alongside S3Bucket and S3Key; only this request's file shape has it.
        /// </summary>
        public string OriginalUploadKey { get; set; }
    }
}
