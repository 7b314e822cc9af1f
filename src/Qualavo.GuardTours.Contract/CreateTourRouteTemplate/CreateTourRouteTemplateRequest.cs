/*
 * Request to create a route template for a client; checkpoint order defaults to NoOrderRequired.
 */
using Qualavo.GuardTours.Contract.Common.Enums;

namespace Qualavo.GuardTours.Contract.CreateTourRouteTemplate;

public class CreateTourRouteTemplateRequest : IClientBasedRequest
{
    public Guid ClientUuid { get; set; }
    public string Name { get; set; }
    public CheckpointOrder Order { get; set; } = CheckpointOrder.NoOrderRequired;
}
