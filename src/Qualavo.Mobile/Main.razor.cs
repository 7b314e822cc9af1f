/*
 * Builds the app's root routing tree in code: a Router scans this assembly plus the assembly
 * holding MainLayout for routable pages. Matched routes render through AuthorizeRouteView with
 * MainLayout as the default layout, showing a waiting message while authorization runs and
 * RedirectToLogin when the user is refused. Unmatched addresses show a not-found message inside
 * MainLayout under a cascading authentication state.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Qualavo.Mobile.Shared;

namespace Qualavo.Mobile;

public class Main : ComponentBase {
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        // Sequence numbers are fixed per call site so the renderer can diff frames between
        // renders; keep them constant and distinct when editing.
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, "AppAssembly", typeof(Main).Assembly);
        builder.AddComponentParameter(2, "AdditionalAssemblies", new[] { typeof(MainLayout).Assembly });
        builder.AddAttribute(3, "Found", (RenderFragment<RouteData>)(routeData => found => {
            found.OpenComponent<AuthorizeRouteView>(4);
            found.AddComponentParameter(5, "RouteData", routeData);
            found.AddComponentParameter(6, "DefaultLayout", typeof(MainLayout));
            found.AddAttribute(7, "Authorizing", (RenderFragment)(authorizing => {
                authorizing.AddMarkupContent(8, "\r\n            Authorizing...\r\n        ");
            }));
            // The AuthenticationState context is ignored, so every refused user goes to the login
            // redirect whatever the reason.
            found.AddAttribute(9, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized => {
                notAuthorized.OpenComponent<RedirectToLogin>(10);
                notAuthorized.CloseComponent();
            }));
            found.CloseComponent();
        }));
        builder.AddAttribute(11, "NotFound", (RenderFragment)(notFound => {
            notFound.OpenComponent<CascadingAuthenticationState>(12);
            notFound.AddAttribute(13, "ChildContent", (RenderFragment)(cascading => {
                cascading.OpenComponent<LayoutView>(14);
                cascading.AddComponentParameter(15, "Layout", typeof(MainLayout));
                cascading.AddAttribute(16, "ChildContent", (RenderFragment)(layout => {
                    layout.AddMarkupContent(17, "<p>Sorry, there's nothing at this address.</p>");
                }));
                cascading.CloseComponent();
            }));
            notFound.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
