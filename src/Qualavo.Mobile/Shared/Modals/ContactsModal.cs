/*
 * Renders a modal Telerik window of support contacts with a phone link and an email link. The
 * email link's subject and body are built from the LocationName, Pin and ProvisioningCode
 * parameters. Each value is percent-encoded so that spaces and reserved characters survive inside
 * the mailto URL. The close icon in the header calls the inherited OnClose.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace Qualavo.Mobile.Shared.Modals;

public class ContactsModal : BaseModalModel
{
    [Parameter]
    public string? LocationName { get; set; }
    [Parameter]
    public string? Pin { get; set; }
    [Parameter]
    public string? ProvisioningCode { get; set; }

    /// <summary>
    /// Null becomes an empty string before escaping, so this never returns null despite its
    /// nullable type. For example, "North Gate &amp; Lot" becomes "North%20Gate%20%26%20Lot".
    /// </summary>
    private string? EscapedLocationName => Uri.EscapeDataString(LocationName ?? string.Empty);
    /// <summary>
    /// The added suffix is already encoded, so nothing here is escaped twice. For "North Gate" the
    /// subject is "North%20Gate%20Guard%20Support%20Request".
    /// </summary>
    private string? MailToSubject => EscapedLocationName + "%20Guard%20Support%20Request";
    /// <summary>
    /// Joins the three escaped values with encoded line-feed and carriage-return characters, so
    /// each value sits on its own line. Empty values still leave their separators: LocationName
    /// "A", Pin "12" and a null code give "A%0A%0D12%0A%0D".
    /// </summary>
    private string? MailToBody => $"{EscapedLocationName}%0A%0D{Uri.EscapeDataString(Pin ?? string.Empty)}%0A%0D{Uri.EscapeDataString(ProvisioningCode ?? string.Empty)}";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Modal", true);
        builder.AddComponentParameter(2, "Visible", IsVisible);
        builder.AddComponentParameter(3, "Width", "90%");
        builder.AddComponentParameter(4, "MaxWidth", "500px");
        builder.AddAttribute(5, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "containerPage h-auto");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "row");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "w-100 pb-2");
        builder.AddMarkupContent(12, "<h4 class=\"fs-5 k-float-left fw-bold\">Contacts</h4>\n");
        builder.OpenElement(13, "img");
        builder.AddAttribute(14, "class", "float-end");
        builder.AddAttribute(15, "src", "/images/times.svg");
        builder.AddAttribute(16, "style", "height: 20px;");
        builder.AddAttribute(17, "onclick", OnClose);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(18, "\n");
        builder.AddMarkupContent(19, "<label>Guardline Service Support</label>\n");
        // The phone link is static markup. Its dialing string is fixed and does not come from any
        // parameter.
        builder.AddMarkupContent(20, "<div class=\"py-2 w-auto mx-auto my-2\" style=\"border: 1px solid;border-radius: .5em;margin-left: 0em;padding-right: 1em;\"><a class=\"text-decoration-none\" href=\"tel:5555550100,100\"><img class=\"float-start\" style=\"height:13px;margin: 0 12px 0 0;\" src=\"images/phone.svg\">\n555.555.0100 ext 100\n</a></div>\n");

        builder.OpenElement(21, "div");
        builder.AddAttribute(22, "class", "py-2 w-auto mx-auto my-2");
        builder.AddAttribute(23, "style", "border: 1px solid;border-radius: .5em;margin-left: 0em;padding-right: 1em;");
        builder.OpenElement(24, "a");
        builder.AddAttribute(25, "class", "text-decoration-none");
        // Subject and body are joined without further escaping because each piece is already
        // percent-encoded. Escaping again would turn every % into %25.
        builder.AddAttribute(26, "href", "mailto:helpdesk@guardline.example?subject=" + MailToSubject + "&body=" + MailToBody);
        builder.AddMarkupContent(27, "<img class=\"float-start\" style=\"height:13px;margin: 0 12px 0 0;\" src=\"images/mail.svg\">\nhelpdesk@guardline.example\n");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
