/*
 * Customer detail snapshot with the company's and primary contact's names, phones and emails, plus
 * three clock-punch allowance windows.
 */
namespace Qualavo.Events.Customer;

public class CustomerChangeDetailedEvent : BaseEvent
{
    public string CustomerName { get; set; }
    
    public string CustomerPhone { get; set; }
    
    public string CustomerEmail { get; set; }

    public string PrimaryContactName { get; set; }
    
    public string PrimaryContactPhone { get; set; }
    
    public string PrimaryContactEmail { get; set; }
    
    /// <summary>
    /// The allowances are decimal minutes, so a value such as 2.5 fits, and an unset allowance
    /// reads as 0.
    /// </summary>
    public decimal AllowedMinutesClockInBeforeScheduledStart { get; set; }

    public decimal AllowedMinutesClockOutBeforeScheduledEnd { get; set; }

    public decimal AllowedMinutesClockOutAfterScheduledEnd { get; set; }
}
