/*
 * Response shape for the tours available on one schedule, with each entry pairing a status and
 * local times with an embedded copy of its route. The route holds expected tour windows, a
 * geofence and checkpoints. Each checkpoint holds its check or skip outcome, location and tasks,
 * and each task holds its own status, comments and attached files named by S3 bucket and key.
 * Route collections, the geofence and checkpoint locations start non-null. Tours, Route,
 * checkpoint Tasks and task file lists have no initializer and stay null until assigned.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.GetAvailableToursBySchedule;

public class GetAvailableToursByScheduleResponse
{
    public List<TourAvailable> Tours { get; set; }

    public class TourAvailable
    {
        public Guid TourRouteId { get; set; }
        public string? TourRouteName { get; set; }
        public Guid TourId { get; set; }
        public TourStatus Status { get; set; }
        public DateTime StartTimeLocal { get; set; }
        /// <summary>
        /// Nullable, unlike StartTimeLocal, which reads as DateTime.MinValue when never assigned.
        /// </summary>
        public DateTime? ActualStartTimeLocal { get; set; }
        public DateTime? EndTimeLocal { get; set; }
        public string? StartingPoint { get; set; }
        public TourRoute Route { get; set; }
    }

    public class TourRoute
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? Version { get; set; }
        public Guid WorkOrderLineageId { get; set; }
        public CheckpointOrder Order { get; set; }
        public IList<ExpectedTours> ExpectedTours { get; set; } = new List<ExpectedTours>();

        public GeoFence GeoFence { get; set; } = new GeoFence();
        public IList<Checkpoint> Checkpoints { get; set; } = new List<Checkpoint>();
    }

    public class Checkpoint
    {
        public Guid Id { get; set; }
        public CheckpointType Type { get; set; }
        public string Name { get; set; }
        public DateTime? CheckTimeLocal { get; set; }
        public bool IsSkipped { get; set; }
        public string SkipReason { get; set; }
        public Location Location { get; set; } = new();
        public List<CheckpointTask> Tasks { get; set; }
    }

    public class CheckpointTask
    {
        public Guid Id { get; set; }
        public string? Description { get; set; }
        public CheckpointTaskStatus Status { get; set; }
        /// <summary>
        /// Not nullable, so an unset completion time reads as DateTime.MinValue, never null.
        /// </summary>
        public DateTime CompletionDateTime { get; set; }
        public string SkipReason { get; set; }
        public string TaskComments { get; set; }
        public List<CheckpointTaskFile> CheckpointTaskFiles { get; set; }
    }

    public class CheckpointTaskFile
    {
        public string S3Bucket { get; set; }
        public string S3Key { get; set; }
        public string Filename { get; set; }
    }
}
