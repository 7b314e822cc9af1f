using System.Reflection;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Qualavo.Mobile.Tests.App;

public class StartTests
{
    /// <summary>
    /// The start: with MauiProgram's registrations (and what the Blazor host itself provides), every service that
    /// the app's pages, layouts and components inject resolves, with everything it is built from.
    /// </summary>
    [Fact]
    public void Every_service_the_components_inject_resolves_from_MauiPrograms_registrations()
    {
        // RegisterServices runs on bUnit's own container, so services bUnit already provides count
        // as the host's.
        using var context = new BunitContext();
        context.Services.RegisterServices();

        // Abstract types and those in Qualavo.Mobile.BasePages are left out, so their injected
        // properties are not checked.
        var components = typeof(Main).Assembly.GetTypes()
            .Where(t => typeof(IComponent).IsAssignableFrom(t) && !t.IsAbstract && t.Namespace != "Qualavo.Mobile.BasePages")
            .ToList();
        var injected = components
            .SelectMany(t => t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(p => p.GetCustomAttribute<InjectAttribute>() != null)
            .Select(p => p.PropertyType)
            .Where(t => t != typeof(PersistentComponentState)) // the Blazor host's own (AddRazorComponents)
            .Distinct()
            .ToList();

        // This guards against a scan that finds no pages, which would let the check below pass on
        // an empty list.
        Assert.Contains(components, t => t.GetCustomAttribute<RouteAttribute>()?.Template == "/dashboard");
        Assert.NotEmpty(injected);
        // GetService gives null for a type with no registration; a registered type whose own
        // dependencies are missing throws instead.
        Assert.All(injected, type => Assert.NotNull(context.Services.GetService(type)));
    }
}
