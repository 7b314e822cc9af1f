namespace Qualavo.Mobile.Api.Contract.Incident;

/// <summary>
/// Enumerated type values are the same as qualavo:IncidentItemType. 
/// </summary>
public enum IncidentState
{
    /// <summary>
    /// Numbers are fixed; renumbering breaks the match stated above.
    /// </summary>
    Reported = 1,
    Claimed = 2,
    Saved = 3,
    PostedPublic = 4,
    PostedPrivate = 5
}
