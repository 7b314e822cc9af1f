/*
 * Single task at a checkpoint, identified by id and described by text.
 */
namespace Qualavo.GuardTours.Contract.Common;

public class CheckpointTask
{
    public Guid Id { get; set; }
    public string Description { get; set; }
}
