/*
 * Employee detail snapshot with a numeric id, name and contact strings, status, classification, a
 * coordinator flag and linked security providers.
 */
namespace Qualavo.Events.Employee;

public class EmployeeChangeDetailedEvent : BaseEvent
{
    public int EmployeeId { get; set; }
    
    public string FirstName { get; set; }
    
    public string LastName { get; set; }
    
    public string Phone { get; set; }
    
    public string Email { get; set; }
    
    /// <summary>
    /// Status defaults to Pending and ClassificationType to W2, because both of those members are
    /// 0.
    /// </summary>
    public EmployeeStatusType Status { get; set; }

    public EmployeeClassificationType ClassificationType { get; set; }

    public bool IsCoordinator { get; set; }

    /// <summary>
    /// Starts as an empty list, so it is not null by default.
    /// </summary>
    public ICollection<SecurityProvider> SecurityProviders { get; set; } = new List<SecurityProvider>();

    public class SecurityProvider
    {
        public Guid Uuid { get; set; }
        
        public string Name { get; set; }
    }
}
