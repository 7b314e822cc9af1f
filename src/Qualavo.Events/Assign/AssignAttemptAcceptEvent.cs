/*
 * Reports an accepted assignment attempt with the assigned job's Guid and two decimal rates, and
 * overrides Version as "1.1".
 */
namespace Qualavo.Events.Assign;

public class AssignAttemptAcceptEvent : BaseEvent
{
    public Guid AssignedJobUuid { get; set; }
    
    public decimal AttemptRate { get; set; }
    
    public decimal AssignedRate { get; set; }

    public override string Version { get; } = "1.1";
}
