/*
 * Describes one route template: name, checkpoint order and checkpoints with task descriptions,
 * none of them carrying ids.
 */
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.GetTourRouteTemplate;

public class GetTourRouteTemplateResponse
{
    public string Name { get; set; }
    public CheckpointOrder Order { get; set; }
    public List<Checkpoint> Checkpoints { get; set; } = new();

    public class Checkpoint
    {
        public CheckpointType Type { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// null! only silences nullable warnings; the list stays null until assigned.
        /// </summary>
        public List<CheckpointTask> Tasks { get; set; } = null!;
    }

    public class CheckpointTask
    {
        public string Description { get; set; }
    }
}
