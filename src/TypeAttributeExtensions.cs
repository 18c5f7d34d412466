/*
 * Returns the first custom attribute on an object's runtime type, inherited ones included, that
 * implements IChannelStatus, or null when none does.
 */
using System;
using System.Linq;
using System.Reflection;
using Gardalor.Common;

static class TypeAttributeExtensions
{
    public static IChannelStatus GetAttribute (this IRequestProcessor2 obj)
    {
        return GetAttribute(obj.GetType());
    }

    public static IChannelStatus GetAttribute (Type type)
    {
        var attribute = type.GetCustomAttributes()
            .FirstOrDefault(attribut => attribut is IChannelStatus);
        return attribute as IChannelStatus;
    }
}
