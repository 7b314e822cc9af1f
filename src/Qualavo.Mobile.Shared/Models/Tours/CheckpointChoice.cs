/*
 * Selectable checkpoint identified by Guid; ToString yields its name, empty by default.
 */
namespace Qualavo.Mobile.Shared.Models.Tours;

public class CheckpointChoice
{
    public Guid CheckpointId { get; set; }
    public string Name { get; set; } = string.Empty;
    public override string ToString() => Name;
}
