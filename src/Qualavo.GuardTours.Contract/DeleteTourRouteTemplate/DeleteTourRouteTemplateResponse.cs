namespace Qualavo.GuardTours.Contract.DeleteTourRouteTemplate;

public class DeleteTourRouteTemplateResponse
{
    // Currently no methods on the response
}
