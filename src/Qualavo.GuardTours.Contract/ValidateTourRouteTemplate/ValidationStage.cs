/*
 * Stage of route template validation: tour details or checkpoints.
 */
namespace Qualavo.GuardTours.Contract.ValidateTourRouteTemplate;

public enum ValidationStage
{
    TourDetails,
    Checkpoints
}
