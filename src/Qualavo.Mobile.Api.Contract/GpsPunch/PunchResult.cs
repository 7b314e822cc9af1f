/*
 * Punch outcomes are numbered from 1, so the default value 0 matches no named member.
 */
namespace Qualavo.Mobile.Api.Contract.GpsPunch;

public enum PunchResult
{
    Successful = 1,
    Retryable,
    NonRetryable,
    MissingSchedule
}
