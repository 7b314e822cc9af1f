/*
 * Flags telling the caller whether it can submit incidents, whether it can upload incident photos,
 * and whether it HasSupervisorVisits.
 */
namespace Qualavo.Mobile.Api.Contract.Incident;

public class IncidentPermissionsResponse
{
    public bool CanSubmitIncidents { get; set; }

    public bool CanUploadIncidentPhotos { get; set; }

    public bool HasSupervisorVisits { get; set; }
}
