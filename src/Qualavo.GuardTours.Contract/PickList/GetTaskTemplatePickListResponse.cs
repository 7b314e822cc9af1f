/*
 * Pick list of task template names only; Items starts empty and each name may be null.
 */
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetTaskTemplatePickListResponse
{
	public List<TaskTemplatePickListItem> Items { get; set; } = new();
	public class TaskTemplatePickListItem
	{
		public string? Name { get; set; }
    }
}
