/*
 * Tour route identified by a Guid, with its name and list of checkpoints.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class AssociatedTourItem
{
    public Guid TourRouteId { get; set; }

    public string Name { get; set; }

    public List<CheckpointItem> Checkpoints { get; set; }
}
