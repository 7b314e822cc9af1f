/*
 * Returns one route definition with its version, lineage id, checkpoint order, expected windows,
 * geofence and checkpoints with tasks. The route's collections and geofence start non-null, but
 * checkpoint Tasks has no initializer.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.GetTourRoute;

public class GetTourRouteResponse
{
    /// <summary>
    /// Nullable and uninitialised, so a response with no route leaves it null.
    /// </summary>
    public TourRoute? Route { get; set; }

    public class TourRoute
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? Version { get; set; }
        public Guid WorkOrderLineageId { get; set; }
        public CheckpointOrder Order { get; set; }
        public IList<ExpectedTours> ExpectedTours { get; set; } = new List<ExpectedTours>();
        public GeoFence GeoFence { get; set; } = new();
        public IList<Checkpoint> Checkpoints { get; set; } = new List<Checkpoint>();
    }

    public class Checkpoint
    {
        public Guid Id { get; set; }
        public CheckpointType Type { get; set; }
        public string Name { get; set; }
        public List<CheckpointTask> Tasks { get; set; }

    }

    public class CheckpointTask
    {
        public Guid Id { get; set; }
        public string? Description { get; set; }
    }
}
