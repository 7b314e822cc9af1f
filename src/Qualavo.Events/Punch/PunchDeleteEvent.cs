/*
 * Carries only the inherited schedule UUID and the base event fields.
 */
namespace Qualavo.Events.Punch;

public class PunchDeleteEvent : PunchEvent
{
}
