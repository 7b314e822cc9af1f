namespace Qualavo.Events.Extensions;

public static class BaseEventExtensions
{
    /// <summary>
    /// The bus follows the runtime type's namespace, so moving an event class to another namespace
    /// changes its bus. A type in the global namespace makes Split throw on the null Namespace.
    /// </summary>
    public static string GetEventBusName(this BaseEvent instance)
    {
        // Two-word namespace example: Qualavo.Events.GuardTour becomes qualavo-guard-tour.
        var namespaceParts = instance.GetType().Namespace!.Split('.');
        // The name of the event bus service follows the pattern: qualavo-{last-part-of-namespace-with-dashes}
        // For example: qualavo-employee for Qualavo.Events.Employee.*
        return $"qualavo-{namespaceParts.Last().ToDashCase()}";
    }
}
