using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// The types that a payload read from a peer may hold: those of the program and of its plug-ins (any assembly that is
/// not the framework's), and of the framework only the values, collections and exceptions that the payloads' fields
/// hold, with what these write inside themselves. Any other type ends the read with a SerializationException.
/// </summary>
public sealed class PayloadTypeBinder : SerializationBinder
{
	// Public key tokens of the framework's assemblies (mscorlib, System, System.Core; System.Drawing; WindowsBase;
	// netstandard; Mono's own).
	private static readonly HashSet<string> FrameworkKeyTokens = new HashSet<string>
	{
		"b77a5c561934e089", "b03f5f7f11d50a3a", "31bf3856ad364e35", "cc7b13ffcd2ddd51", "0738eb9f132ed756"
	};

	private static readonly HashSet<string> FrameworkTypes = new HashSet<string>
	{
		"System.Object", "System.String", "System.Decimal", "System.Guid", "System.DateTime", "System.DateTimeOffset",
		"System.TimeSpan", "System.Version", "System.Uri", "System.Nullable`1", "System.Tuple`2", "System.Tuple`3",
		"System.Collections.ArrayList", "System.Collections.ListDictionaryInternal", "System.Collections.ListDictionaryInternal+DictionaryNode",
		"System.Collections.IDictionary", // the type an exception writes its Data under, which the framework's reader binds even when Data is null
		"System.Collections.Generic.List`1", "System.Collections.Generic.Dictionary`2", "System.Collections.Generic.KeyValuePair`2",
		"System.Collections.Generic.HashSet`1", "System.Collections.Generic.GenericEqualityComparer`1",
		"System.Collections.Generic.ObjectEqualityComparer`1", "System.Collections.Generic.NullableEqualityComparer`1",
		"System.Collections.Generic.EnumEqualityComparer`1", "System.Collections.Generic.ByteEqualityComparer",
		"System.OrdinalComparer", "System.CultureAwareComparer", "System.Globalization.CompareInfo",
		"System.Collections.Specialized.NameValueCollection", "System.Collections.CaseInsensitiveHashCodeProvider",
		"System.Collections.CaseInsensitiveComparer", "System.Globalization.TextInfo", "System.Globalization.CultureInfo",
		"System.Text.UTF8Encoding", "System.Text.ASCIIEncoding", "System.Text.UnicodeEncoding", "System.Text.EncoderReplacementFallback",
		"System.Text.DecoderReplacementFallback", "System.Text.EncoderExceptionFallback", "System.Text.DecoderExceptionFallback",
		"System.Net.CookieCollection", "System.Net.Cookie",
		"System.Net.IPEndPoint", "System.Net.IPAddress", "System.Security.Cryptography.X509Certificates.X509Certificate2",
		"System.Windows.Rect", "System.Windows.Point", "System.Windows.Size", "System.Drawing.Color", "System.Drawing.Point",
		"System.Drawing.PointF", "System.Drawing.Size", "System.Drawing.SizeF", "System.Drawing.Rectangle", "System.Drawing.RectangleF"
	};

	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = Type.GetType(typeName + ", " + assemblyName);
		if (type == null || !IsAdmitted(type))
		{
			throw new SerializationException("A payload may not hold the type " + typeName + ", " + assemblyName);
		}
		return type;
	}

	private static bool IsAdmitted(Type type)
	{
		if (type.IsArray)
		{
			return IsAdmitted(type.GetElementType());
		}
		if (type.IsGenericType && !type.IsGenericTypeDefinition)
		{
			foreach (Type argument in type.GetGenericArguments())
			{
				if (!IsAdmitted(argument))
				{
					return false;
				}
			}
			type = type.GetGenericTypeDefinition();
		}
		byte[] token = type.Assembly.GetName().GetPublicKeyToken();
		return token == null || !FrameworkKeyTokens.Contains(BitConverter.ToString(token).Replace("-", "").ToLowerInvariant())
			|| type.IsPrimitive || type.IsEnum || typeof(Exception).IsAssignableFrom(type) || FrameworkTypes.Contains(type.FullName);
	}
}
