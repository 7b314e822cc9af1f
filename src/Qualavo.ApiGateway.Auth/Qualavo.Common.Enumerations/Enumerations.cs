namespace Qualavo.Common.Enumerations;

// Enumerations shared by the Qualavo back-end events (003). Only the types the events use are here;
// none of their members is named by this code.
public enum ExternalSystem
{
}

/// <summary>
/// Has no members here, so without a cast only the default value 0 can be written.
/// </summary>
public enum PunchSessionIdentifierType
{
}

public enum AssignAttemptStrategy
{
}

public enum Intercompany
{
}
