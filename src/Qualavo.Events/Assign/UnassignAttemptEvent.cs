/*
 * Unassign request naming the provider, the job and a reason, with an optional coordinator Guid.
 */
namespace Qualavo.Events.Assign;

public class UnassignAttemptEvent : BaseEvent
{
    public Guid ProviderUuid { get; set; }
    
    public Guid JobUuid { get; set; }

    public string Reason { get; set; }
    
    public Guid? CoordinatorUuid { get; set; }
}
