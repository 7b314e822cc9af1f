/*
 * Links an optional tour id to checkpoint ids; the list starts empty, not null.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public class AssociatedTourCheckpoints
{
    public Guid? TourId { get; set; }

    public List<Guid> CheckpointIds { get; set; } = new();
}
