/*
 * Response for a single tour that keeps the route definition apart from what happened on it. The
 * route lists checkpoints and their tasks by id and description. CheckpointResults holds separate
 * result records, each with its own Id and, for every task, a TaskId with status, completion time,
 * comments and file references. Tour-level and route-level collections start empty, and locations
 * and the geofence start non-null. Tasks, TaskResults and file lists have no initializer.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.GetTour;

public class GetTourResponse
{
    public TourResponse Tour { get; set; }

    public class TourResponse
    {
        public Guid TourId { get; set; }
        public TourRoute Route { get; set; }
        public ExpectedTours MatchedExpectedTour { get; set; }
        public TourStatus Status { get; set; }
        public DateTime StartTimeLocal { get; set; }
        /// <summary>
        /// Nullable end time; StartTimeLocal, CheckTimeLocal and CompletionDateLocal are not, so an
        /// unset value there reads as DateTime.MinValue.
        /// </summary>
        public DateTime? EndTimeLocal { get; set; }
        public IList<CheckpointResult> CheckpointResults { get; set; } = new List<CheckpointResult>();
    }

    public class TourRoute
    {
        public Guid TourRouteId { get; set; }
        public string? RouteName { get; set; }
        /// <summary>
        /// Nullable and with no initializer, unlike the other route collections here.
        /// </summary>
        public IList<ExpectedTours>? ExpectedTours { get; set; }
        public GeoFence GeoFence { get; set; } = new();
        public IList<Checkpoint> Checkpoints { get; set; } = new List<Checkpoint>();
    }

    public class Checkpoint
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public CheckpointType Type { get; set; }
        public List<CheckpointTask> Tasks { get; set; }
    }

    public class CheckpointTask
    {
        public Guid Id { get; set; }
        public string? Description { get; set; }
    }

    public class CheckpointResult
    {
        public Guid Id { get; set; }
        public DateTime CheckTimeLocal { get; set; }
        public bool IsSkipped { get; set; }
        public string SkipReason { get; set; }
        public List<CheckpointTaskResult> TaskResults { get; set; }
        public Location Location { get; set; } = new();
    }

    public class CheckpointTaskResult
    {
        public Guid TaskId { get; set; }
        public CheckpointTaskStatus Status { get; set; }
        public DateTime CompletionDateLocal { get; set; }
        public string SkipReason { get; set; }
        public string TaskComments { get; set; }
        public List<CheckpointTaskFileResponse> CheckpointTaskFileResponses { get; set; }
    }

    public class CheckpointTaskFileResponse
    {
        public string S3Bucket { get; set; }
        public string S3Key { get; set; }
        public string Filename { get; set; }
    }
}
