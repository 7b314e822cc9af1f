/*
 * Client pick list keyed by Guid; Items is nullable with no initializer, so it is null until set.
 */
using System;
using System.Collections.Generic;

namespace Qualavo.GuardTours.Contract.PickList;

public class GetClientPickListResponse
{
    public List<ClientPickListItem>? Items { get; set; }

    public class ClientPickListItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
    }
}
