/*
 * Finds the first attribute on a handler's runtime type that implements IPlaybackOptions and
 * returns null when none does; the request processor reads this as the handler's options.
 */
using System;
using System.Linq;
using System.Reflection;

internal static class ProcessorAttributeExtensions
{
    public static IPlaybackOptions GetProcessorAttribute(this IRequestHandler handler)
    {
        return GetProcessorAttribute(handler.GetType());
    }

    public static IPlaybackOptions GetProcessorAttribute(Type type)
    {
        return type.GetCustomAttributes<Attribute>().FirstOrDefault(attribute => attribute is IPlaybackOptions) as IPlaybackOptions;
    }
}
