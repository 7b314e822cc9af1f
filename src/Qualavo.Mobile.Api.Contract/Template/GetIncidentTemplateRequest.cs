/*
 * Asks for an incident template by client id and employee name.
 */
namespace Qualavo.Mobile.Api.Contract.Template;

public class GetIncidentTemplateRequest
{
    public int ClientId { get; set; }

    public string EmployeeName { get; set; }
}
