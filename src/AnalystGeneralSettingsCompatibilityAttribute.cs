using System;

/// <summary>
/// Marks an analyst whose stored general settings are read by the analyst's own code rather than
/// by the plain binary serializer (GeneralSettingsDeserializer).
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public abstract class AnalystGeneralSettingsCompatibilityAttribute : Attribute
{
	public abstract object DeserializeSettings(byte[] rawData);
}
