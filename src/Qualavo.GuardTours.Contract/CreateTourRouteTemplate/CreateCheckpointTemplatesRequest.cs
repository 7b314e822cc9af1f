/*
 * Creates checkpoint templates for a client, optionally under a template version. The nested
 * Checkpoint and CheckpointTask differ from the Common types: ids are nullable ints, the type is a
 * string, and tasks have names.
 */
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.CreateTourRouteTemplate;

public class CreateCheckpointTemplatesRequest : IClientBasedRequest
{
    public Guid ClientUuid { get; set; }
    public int? TourRouteTemplateVersionId { get; set; }
    public List<Checkpoint> Checkpoints { get; set; } = [];
    public class Checkpoint
    {
        public int? Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public List<CheckpointTask> Tasks { get; set; }
    }
    public class CheckpointTask
    {
        public string Name { get; set; }
    }
}
