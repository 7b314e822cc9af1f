/*
 * Intercompany schedules-and-fees event declaring no members beyond BaseEvent.
 */
namespace Qualavo.Events.Intercompany;

public class IntercompanySchedulesAndFeesEvent : BaseEvent
{
}
