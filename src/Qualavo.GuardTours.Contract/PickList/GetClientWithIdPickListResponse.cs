/*
 * Client pick list with integer ids instead of Guids; Items is nullable and starts null.
 */
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetClientWithIdPickListResponse
{
    public List<ClientPickListItem>? Items { get; set; }

    public class ClientPickListItem
    {
        public int Id { get; set; }

        public string Name { get; set; } = null!;
    }
}
