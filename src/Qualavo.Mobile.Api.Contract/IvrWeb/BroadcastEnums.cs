namespace Qualavo.Mobile.Api.Contract.IvrWeb;

/// <summary>
/// Specifies the target audience for broadcast notifications.
/// </summary>
public enum BroadcastTarget
{
    /// <summary>
    /// General broadcast targeted to all employees (MobileUser.ConfigurationType == "Employee").
    /// </summary>
    General = 0,

    /// <summary>
    /// Incident report broadcast targeted to IvrWeb subset (MobileUser.ConfigurationType == "Subcontractor").
    /// These can be displayed on the main screen but not in the video list.
    /// </summary>
    IncidentReports = 1
}

/// <summary>
/// Specifies the type of PIN identifier.
/// </summary>
public enum PinType
{
    /// <summary>
    /// Employee PIN type.
    /// </summary>
    Employee = 1,

    /// <summary>
    /// Subcontractor PIN type.
    /// </summary>
    Subcontractor = 2
}
