/*
 * Describes a failed clock punch: a title, a reason, GPS data and whether to force
 * reauthentication.
 */
namespace Qualavo.Mobile.Shared.Models;

public class PunchFailure
{
    public GpsInfo GpsInfo { get; set; }
    public string FailureReason { get; set; }
    public bool ForceReauthentication { get; set; }
    public string Title { get; set; }

    /// <summary>
    /// With no arguments the title defaults to "Unknown error"; the other fields stay null or
    /// false.
    /// </summary>
    public PunchFailure()
    {
        Title = "Unknown error";
    }

    /// <summary>
    /// A single message becomes the Title, not the FailureReason.
    /// </summary>
    public PunchFailure(string message)
    {
        Title = message;
    }

    public PunchFailure(string failureTitle, string failureReason, GpsInfo gpsInfo, bool forceReauthentication = false)
    {
        Title = failureTitle;
        GpsInfo = gpsInfo;
        FailureReason = failureReason;
        ForceReauthentication = forceReauthentication;
    }
}
