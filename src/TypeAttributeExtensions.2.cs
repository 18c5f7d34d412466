/*
 * Checks a processor's runtime type for a custom attribute implementing IFeatureFlags and returns
 * the first one found, or null when there is none.
 */
using System;
using System.Linq;
using System.Reflection;

internal static class TypeAttributeExtensions
{
	public static IFeatureFlags GetProcessorAttribute( this IRequestProcessor processor)
	{
		return GetProcessorAttribute( processor.GetType());
	}

	public static IFeatureFlags GetProcessorAttribute( Type type)
	{
		return (from attribute in type.GetCustomAttributes<Attribute>()
			where attribute is IFeatureFlags
			select attribute).FirstOrDefault() as IFeatureFlags;
	}
}
