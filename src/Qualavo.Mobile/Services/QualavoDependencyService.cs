/*
 * Forwards registration and lookup to MAUI's DependencyService, so types are registered as
 * singleton instances or as interface-to-implementation pairs and later resolved by interface.
 */
using System.Diagnostics.CodeAnalysis;
using Qualavo.Mobile.Shared.Services;

namespace Qualavo.Mobile.Services;

internal class QualavoDependencyService : IQualavoDependencyService
{
    public void Register<T>(T registrationItem) where T : class
    {
        Microsoft.Maui.Controls.DependencyService.RegisterSingleton(registrationItem);
    }

    public void Register<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] T, [DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicParameterlessConstructor)] TImpl>() where T : class where TImpl : class, T
    {
        Microsoft.Maui.Controls.DependencyService.Register<T, TImpl>();
    }

    public T Get<T>() where T : class
    {
        // The null-forgiving operator hides a null result when nothing is registered for T.
        return Microsoft.Maui.Controls.DependencyService.Get<T>()!;
    }
}
