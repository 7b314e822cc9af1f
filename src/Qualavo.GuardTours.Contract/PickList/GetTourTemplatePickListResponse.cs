/*
 * Tour template pick list by Uuid and version, with checkpoint and total task counts and a Deleted
 * flag; Items starts empty.
 */
using System;
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetTourTemplatePickListResponse
{
    public List<TourTemplatePickListItem> Items { get; set; } = new();
    public class TourTemplatePickListItem
    {
        public Guid Uuid { get; set; }
        public int Version { get; set; }
        public string Name { get; set; }
        public int CheckpointCount { get; set; }
        public int TotalTaskCount { get; set; }
        public bool Deleted { get; set; }
    }
}
