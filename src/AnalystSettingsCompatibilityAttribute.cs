using System;
using System.Runtime.Serialization;

/// <summary>
/// Marks an analyst whose stored settings are read by the analyst's own code rather than by the
/// plain binary serializer (AnalystSettingsDeserializer, AnalystSettingsLoader): a subclass on the
/// analyst's type turns the stored bytes into its settings.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public abstract class AnalystSettingsCompatibilityAttribute : Attribute
{
	public object DeserializeSettings(byte[] rawData)
	{
		return DeserializeSettings(rawData, null);
	}

	public abstract object DeserializeSettings(byte[] rawData, SerializationBinder binder);
}
