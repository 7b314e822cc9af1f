/*
 * Marks requests that expose a read-only integer schedule id.
 */
namespace Qualavo.GuardTours.Contract.Interfaces;

public interface IScheduleRequest
{
    int ScheduleId { get; }
}
