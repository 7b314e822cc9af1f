/*
 * Client location pick list of integer ids and nullable names; Items starts as an empty list.
 */
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetClientLocationPickListResponse
{
	public List<ClientLocationPickListItem> Items { get; set; } = new();
	public class ClientLocationPickListItem
	{
        public int Id { get; set; }
		public string? Name { get; set; }
	}
}
