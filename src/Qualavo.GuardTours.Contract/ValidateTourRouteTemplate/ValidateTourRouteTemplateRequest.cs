/*
 * Template validation request carrying client, stage, name, order and checkpoints; Checkpoints
 * starts empty.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.ValidateTourRouteTemplate;

public class ValidateTourRouteTemplateRequest
{
    public Guid? ClientUuid { get; set; }
    public ValidationStage Stage { get; set; }
    public string? TemplateName { get; set; }
    public CheckpointOrder Order { get; set; }

    public List<Checkpoint> Checkpoints { get; set; } = new();
}

/// <summary>
/// Declared at namespace level with an int? Id and its own nested Task class, so it is distinct
/// from the Common and nested Checkpoint types elsewhere.
/// </summary>
public class Checkpoint
{
    public int? Id { get; set; }

    public string? Name { get; set; }

    public CheckpointType Type { get; set; }

    public List<Task> Tasks { get; set; } = new();

    public class Task
    {
        public string? Name { get; set; }
    }
}
