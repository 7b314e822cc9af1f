/*
 * Tells whether the supervisor visit was created and, if it was not, the failure reason.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class CreateSupervisorVisitResponse : ModelStateResponse
{
    public bool Success { get; set; }

    public string FailureReason { get; set; }
}
