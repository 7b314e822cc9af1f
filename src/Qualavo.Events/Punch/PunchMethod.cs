/*
 * Punch methods are numbered explicitly from 1, so no member is 0, the default value.
 */
namespace Qualavo.Events.Punch;

public enum PunchMethod
{
	Automated = 1,
	Ivr = 2,
	Manual = 3,
	Split = 4,
	OffDutyMobile = 5
}
