namespace Qualavo.Events.Punch;

/// <summary>
/// Punch request kinds with explicit values, where Create is 0, the default.
/// </summary>
public enum RequestType
{
	Create = 0,
	CreateAutomated = 1,
	CreateSynced = 2,
	CreateManual = 3
}
