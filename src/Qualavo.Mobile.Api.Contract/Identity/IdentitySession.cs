/*
 * Pairs a session id with a schedule id and an optional expiry time.
 */
namespace Qualavo.Mobile.Api.Contract.Identity;

public class IdentitySession
{
    public string SessionId { get; set; }

    public int ScheduleId { get; set; }

    public DateTime? ExpiresOn { get; set; }
}
