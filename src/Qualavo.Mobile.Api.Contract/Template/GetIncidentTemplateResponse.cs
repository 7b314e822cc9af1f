/*
 * Holds the field items of a template, each a TemplateItem.
 */
namespace Qualavo.Mobile.Api.Contract.Template;

public class GetIncidentTemplateResponse
{
    public List<TemplateItem> Items { get; set; }
}
