/*
 * Template search filter; TemplateName defaults to empty and the other criteria are nullable, so
 * each can be left unset.
 */
using System;
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.GetTourRouteTemplates;

public class GetTourRouteTemplatesRequest
{
    public string TemplateName { get; set; } = string.Empty;
    public Guid? ClientUuid { get; set; }
    public CheckpointOrder? CheckpointOrder { get; set; }
    public CheckpointType? CheckpointType { get; set; }
}
