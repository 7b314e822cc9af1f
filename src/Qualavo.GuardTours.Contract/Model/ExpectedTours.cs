/*
 * Expected tour window: a TourDayOfWeek value plus local start and end times held as strings.
 */
namespace Qualavo.GuardTours.Contract.Model;

public class ExpectedTours
{
    public TourDayOfWeek Days { get; set; }
    public string StartTimeLocal { get; set; }
    public string EndTimeLocal { get; set; }
}
