/*
 * Punch kinds start at 1; StatusCheck = 3 does not appear in the Intercompany PunchType.
 */
namespace Qualavo.Events.Punch;

public enum PunchType
{
	In = 1,
	Out = 2,
	StatusCheck = 3
}
