using System;
using System.Runtime.Serialization;

/// <summary>
/// Binds the types named in settings that older versions stored (AnalystSettingsDeserializer):
/// a type that the stored data places in one of the former component assemblies now stands in
/// the program's own assembly. The given binder, when there is one, is asked first.
/// </summary>
public class LegacyTypeBinder : SerializationBinder
{
	private readonly SerializationBinder _innerBinder;

	public LegacyTypeBinder(SerializationBinder innerBinder)
	{
		_innerBinder = innerBinder;
	}

	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = _innerBinder?.BindToType(assemblyName, typeName);
		return type ?? Type.GetType(typeName + ", " + assemblyName, false) ?? typeof(LegacyTypeBinder).Assembly.GetType(typeName, false);
	}
}
