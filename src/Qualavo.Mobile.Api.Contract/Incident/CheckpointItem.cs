/*
 * One checkpoint of a tour route: its Guid and its display name.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class CheckpointItem
{
    public Guid CheckpointId { get; set; }

    public string CheckpointName { get; set; }
}
