namespace Qualavo.GuardTours.Contract;

/// <summary>
/// A list rather than a dictionary, so one endpoint name may appear more than once.
/// </summary>
public interface IVersionInfoService
{
    /// <returns>
    /// Key: string. api endpoint name
    /// Value: DateOnly. The deprecate expiration date of the api endpoint.
    /// </returns>
    Task<List<KeyValuePair<string, DateOnly>>> GetDeprecatedApiExpirationDates();
}
