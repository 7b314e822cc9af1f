namespace Qualavo.Mobile.Api.Contract.Incident;

/// <summary>
/// Has no members, so an empty instance is a complete request.
/// </summary>
public class IncidentPermissionsRequest
{
    // Empty request since this is based auth token
}
