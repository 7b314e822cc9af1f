/*
 * Request to add a task with the given description to the checkpoint CheckpointId.
 */
namespace Qualavo.GuardTours.Contract.CreateTaskTemplate;

public class CreateTaskTemplateRequest
{
    public int CheckpointId { get; set; }
    public string Description { get; set; }
}
