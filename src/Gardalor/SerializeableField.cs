/*
 * Wraps an arbitrary object so it travels as bytes. Before serialization the value is packed by
 * BinarySerializer into _b, and after deserialization it is unpacked back into the non-serialized
 * _data. TypeGuid records the value's type, and if unpacking fails the field falls back to a new
 * default instance of the type found by that GUID. Failures are logged and never thrown, so Value
 * may end up null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;

namespace Gardalor
{
	/// <summary>
	/// Устарело от 07.05.2014
	/// Обертка для поля класса, которое хотим сериализовать с помощью DataContractSerializer-а, но не можем,
	/// так как не обеспечиваем наличие ему KnownTypes
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[Obsolete("Устарело от 07.05.2014 по согласованию с Иваном", false)]
	public class SerializeableField
	{
		private byte[] _b;

		[NonSerialized]
		private object _data;

		public readonly Guid TypeGuid;

		/// <summary>
		/// Shared across instances and guarded by locking the dictionary itself. Only types that
		/// are found get cached, so a GUID with no match rescans every loaded assembly on each
		/// call.
		/// </summary>
		private static readonly Dictionary<Guid, Type> Guid2TypeCacheMap = new Dictionary<Guid, Type>();

		public object Value
		{
			get
			{
				return _data;
			}
			set
			{
				_data = value;
			}
		}

		public SerializeableField()
		{
		}

		/// <summary>
		/// With isNullable false, a default instance is created at once, which requires a public
		/// parameterless constructor; on failure the error is logged and Value stays null.
		/// </summary>
		public SerializeableField(Type type, bool isNullable = false)
		{
			try
			{
				TypeGuid = type.GUID;
				if (!isNullable)
				{
					_data = Activator.CreateInstance(type);
				}
			}
			catch (Exception a)
			{
				LogHost.LogException(a, "SerializeableField Constructor: Can't find type with guid=" + TypeGuid.ToString());
			}
		}

		private Type getType(Guid guid)
		{
			lock (Guid2TypeCacheMap)
			{
				if (Guid2TypeCacheMap.ContainsKey(guid))
				{
					return Guid2TypeCacheMap[guid];
				}
			}
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			foreach (Assembly assembly in assemblies)
			{
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					// Returns the first type whose GUID matches. The lock is not held during the
					// scan, so two threads may search at once, and the ContainsKey check keeps the
					// second Add from throwing.
					if (!(type.GUID != guid))
					{
						lock (Guid2TypeCacheMap)
						{
							if (!Guid2TypeCacheMap.ContainsKey(guid))
							{
								Guid2TypeCacheMap.Add(guid, type);
							}
						}
						return type;
					}
				}
			}
			return null;
		}

		[OnSerializing]
		private void OnSerializingMethod(StreamingContext context)
		{
			try
			{
				if (_data != null)
				{
					using (MemoryStream memoryStream = new MemoryStream())
					{
						BinarySerializer.Serialize(memoryStream, _data);
						memoryStream.Position = 0L;
						_b = memoryStream.ToArray();
					}
				}
				else
				{
					_b = null;
				}
			}
			catch (Exception a)
			{
				LogHost.LogException(a, "SerializeableField OnSerializingMethod: dfjjkmgkkjfg");
			}
		}

		[OnDeserialized]
		private void OnDeserializedMethod(StreamingContext context)
		{
			try
			{
				if (_b != null)
				{
					using (MemoryStream stream = new MemoryStream(_b))
					{
						_data = BinarySerializer.Deserialize(stream);
					}
				}
			}
			catch (Exception e)
			{
				LogHost.LogException(e, "SerializeableField OnDeserializedMethod: sdgedfjjkmgkkjfg");
				try
				{
					Type type = getType(TypeGuid);
					if (type == null)
					{
						throw new Exception("getType returned null");
					}
					_data = Activator.CreateInstance(type);
				}
				catch (Exception e2)
				{
					LogHost.LogException(e2, "SerializeableField OnDeserializedMethod: Can't find type with guid=" + TypeGuid.ToString());
				}
			}
		}
	}
}
