/*
 * Client checkpoint pick list of integer ids, nullable names and types held as plain strings;
 * Items starts empty.
 */
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetClientCheckpointPickListResponse
{
	public List<ClientCheckpointPickListItem> Items { get; set; } = new();
	public class ClientCheckpointPickListItem
	{
        public int Id { get; set; }
		public string? Name { get; set; }
		public string Type { get; set; }
    }
}
