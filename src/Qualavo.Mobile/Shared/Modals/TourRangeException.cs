/*
 * Carries a tour with a distance and a radius as settable properties, seeded from the primary
 * constructor. It is a plain class, not a thrown exception.
 */
using Qualavo.Mobile.Shared.Models.Tours;

namespace Qualavo.Mobile.Shared.Modals;

public class TourRangeException(double grossDistance, int radius, Tour tour)
{
    public int Radius
    {
        get; set;
    } = radius;
    public double Distance
    {
        get; set;
    } = grossDistance;
    public Tour Tour
    {
        get; set;
    } = tour;
}
