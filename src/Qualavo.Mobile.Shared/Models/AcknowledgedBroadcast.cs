/*
 * Records that the broadcast with this Id was acknowledged, and when.
 */
namespace Qualavo.Mobile.Shared.Models;

public class AcknowledgedBroadcast
{
    public string Id { get; set; }
    public DateTime? DateAcknowledged { get; set; }
}
