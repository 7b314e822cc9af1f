/*
 * Holds the exported template content as a string, with the template name.
 */
namespace Qualavo.GuardTours.Contract.ExportTourRouteTemplate;

public class ExportTourRouteTemplateResponse
{
    public string ReportData { get; set; }
    public string TemplateName { get; set; }
}
