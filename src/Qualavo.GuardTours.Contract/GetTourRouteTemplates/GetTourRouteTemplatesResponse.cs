/*
 * Lists route templates with integer id, Guid, client name, version, order and checkpoints of the
 * shared Common type.
 */
using System;
using System.Collections.Generic;
using Qualavo.GuardTours.Contract.Common;
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.GetTourRouteTemplates;

public class GetTourRouteTemplatesResponse
{
    /// <summary>
    /// This list and each template's Checkpoints start empty, so neither is null unless
    /// overwritten.
    /// </summary>
    public List<TourRouteTemplate> TourRouteTemplates { get; set; } = new();

    public class TourRouteTemplate
    {
        public int TemplateId { get; set; }
        public Guid TemplateUuid { get; set; }
        public string Name { get; set; }
        public string ClientName { get; set; }
        public int Version { get; set; }
        public CheckpointOrder CheckpointOrder { get; set; }
        public List<GuardTours.Contract.Common.Checkpoint> Checkpoints { get; set; } = new();
    }
}
