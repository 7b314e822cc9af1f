namespace Qualavo.Events;

/// <summary>
/// Every event carries these fields; EventId and PublishedUtc get fresh values for each new
/// instance.
/// </summary>
public abstract class BaseEvent
{
    public Guid Uuid { get; set; }
    public string Tenant { get; set; }
    public string Alias { get; set; }
    public int CustomerId { get; set; }

    /// <summary>
    /// Use for broker level deduplication
    /// </summary>
    public Guid EventId { get; private set; } = Guid.NewGuid();

    /// <summary>
    /// Required for event-bus versioning & subsystem consumption routing
    /// </summary>
    public virtual string Version { get; } = "1.0";

    /// <summary>
    /// This is NOT for distributed observability, this is for subsystems to provide information that might be useful
    /// </summary>
    public Dictionary<string, object> Metadata { get; set; } = new();

    /// <summary>
    /// Set when the object is constructed, not when it is sent. Assign it explicitly if publishing
    /// happens later.
    /// </summary>
    public DateTime PublishedUtc { get; set; } = DateTime.UtcNow;
}
