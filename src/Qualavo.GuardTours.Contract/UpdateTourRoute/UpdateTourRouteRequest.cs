/*
 * Update payload for one route in a lineage: name, expected windows, geofence and checkpoints with
 * task descriptions, with collections starting non-null.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.UpdateTourRoute;

public class UpdateTourRouteRequest : IWorkOrderLineageBasedRequest
{
    public Guid TourRouteId { get; set; }
    public Guid WorkOrderLineageId { get; set; }
    public string? Name { get; set; }
    public IList<ExpectedTours> ExpectedTours { get; set; } = new List<ExpectedTours>();
    public GeoFence GeoFence { get; set; } = new GeoFence();
    public IList<Checkpoint> Checkpoints { get; set; } = new List<Checkpoint>();

    public class Checkpoint
    {
        /// <summary>
        /// Nullable here, unlike in the response shapes, so a checkpoint or task may be sent with
        /// no id.
        /// </summary>
        public Guid? Id { get; set; }
        public CheckpointType Type { get; set; }
        public string Name { get; set; } = null!;
        public List<CheckpointTask> Tasks { get; set; } = null!;
    }

    public class CheckpointTask
    {
        public Guid? Id { get; set; }
        public string? Description { get; set; }
    }
}
