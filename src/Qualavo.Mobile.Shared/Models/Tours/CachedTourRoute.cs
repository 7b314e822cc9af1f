/*
 * A TourRoute kept locally with a start date, optional end date and removal flag.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public class CachedTourRoute : TourRoute
{
    public DateTime StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public bool MarkedForRemoval { get; set; }
}
