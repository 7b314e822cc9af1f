/*
 * Requests assigning a provider to a job; CoordinatorUuid is optional and Version is overridden as
 * "1.1".
 */
namespace Qualavo.Events.Assign;

public class AssignAttemptEvent : BaseEvent
{
    public Guid ProviderUuid { get; set; }
    
    public Guid JobUuid { get; set; }
    
    public bool AllowSimilarJobs { get; set; }
    
    public Guid? CoordinatorUuid { get; set; }

    public override string Version { get; } = "1.1";
}
