/*
 * Audit categories are numbered implicitly 0 to 8 by position, so reordering or inserting members
 * changes their numeric values.
 */
namespace Qualavo.Events.Audit;

public enum CategoryType
{
	IvrCall,
	UserAction,
	Schedule,
	Ticket,
	MobileSession,
	OfficerTrakGuardSync,
	OfficerTrakRequestSync,
	OfficerTrakRequestApproval,
	OfficerTrakShiftApproval,
}
