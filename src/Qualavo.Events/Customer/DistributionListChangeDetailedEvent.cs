/*
 * Distribution list snapshot with its name, an active flag, and its member employees and security
 * providers.
 */
namespace Qualavo.Events.Customer;

public class DistributionListChangeDetailedEvent : BaseEvent
{
    public string Name { get; set; }
    
    public bool Active { get; set; }

    /// <summary>
    /// Both lists start empty rather than null, and the nested Employee and SecurityProvider are
    /// separate types from same-named classes in other events.
    /// </summary>
    public ICollection<Employee> Employees { get; set; } = new List<Employee>();

    public ICollection<SecurityProvider> SecurityProviders { get; set; } = new List<SecurityProvider>();

    public class Employee
    {
        public Guid Uuid { get; set; }
        
        public string Name { get; set; }
    }

    public class SecurityProvider
    {
        public Guid Uuid { get; set; }
        
        public string Name { get; set; }
    }
}
