/*
 * Finds a processor's IListItemState by scanning its type's custom attributes and returning the
 * first one implementing that interface, or null when none does.
 */
using System;
using System.Linq;
using System.Reflection;

using Gardalor.ClientServer;
using Autofac;
using Gardalor.Util;

internal static class RequestProcessing
{
    public static IListItemState GetProcessorAttribute(this IRequestProcessor processor)
    {
        return GetProcessorAttribute(processor.GetType());
    }

    public static IListItemState GetProcessorAttribute(Type type)
    {
        return type.GetCustomAttributes().FirstOrDefault(attribute => attribute is IListItemState) as
            IListItemState;
    }
}
