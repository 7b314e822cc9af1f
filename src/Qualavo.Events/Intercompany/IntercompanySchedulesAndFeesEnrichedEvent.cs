/*
 * Derives from IntercompanySchedulesAndFeesEvent without adding members, so only its type differs.
 */
namespace Qualavo.Events.Intercompany;

public class IntercompanySchedulesAndFeesEnrichedEvent : IntercompanySchedulesAndFeesEvent
{
}
