/*
 * Tour route definition, with an ITourRoute interface that exposes just its version and work order
 * lineage id. A new route gets the current version string, empty expected-tour and checkpoint
 * collections and a new geofence. Those members therefore stay non-null unless a JSON payload sets
 * them to null.
 */
using Newtonsoft.Json;
using Qualavo.GuardTours.Contract.JsonConverters;
using Qualavo.GuardTours.Contract.Model;

namespace Qualavo.GuardTours.Contract.Common;

public interface ITourRoute
{
    public string Version { get; set; }
    public Guid WorkOrderLineageId { get; set; }
}

public class TourRoute : ITourRoute
{
    /// <summary>
    /// Assigned to Version on construction; Newtonsoft replaces it only when the payload carries a
    /// Version value.
    /// </summary>
    private static readonly String _currentVersion = "2024-10-10";

    public Guid Id { get; set; }
    public string Name { get; set; }
    public string Version { get; set; } = _currentVersion;
    public Guid WorkOrderLineageId { get; set; }
    public string WorkOrderNumber { get; set; }

    /// <summary>
    /// Read-only alias that returns WorkOrderRevision and has no setter of its own.
    /// </summary>
    [Obsolete("Use WorkOrderRevision instead")]
    public int? RevisionNumber => WorkOrderRevision;

    public int? WorkOrderRevision { get; set; }
    public int? TourTemplateId { get; set; }
    public Guid? TourRouteTemplateUuid { get; set; }
    public int? TourRouteTemplateVersion { get; set; }

    [JsonConverter(typeof(SingleOrArrayConverter<ExpectedTours>))]
    public ICollection<ExpectedTours> ExpectedTours { get; set; } = new List<ExpectedTours>();

    public CheckpointOrder Order { get; set; }
    public GeoFence GeoFence { get; set; } = new GeoFence();
    public IList<Checkpoint> Checkpoints { get; set; } = new List<Checkpoint>();
}
