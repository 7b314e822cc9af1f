/*
 * Event type with no members, so it carries no data.
 */
namespace Qualavo.Mobile.Events;

public class ResumeEvent
{
}
