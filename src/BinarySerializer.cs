using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Binary serialization of [Serializable] objects (configurations, settings, packets, frames) through
/// BinaryFormatter: into streams, byte arrays and base64 strings, and deep copies.
/// </summary>
public static class BinarySerializer
{
    private static BinaryFormatter CreateFormatter(SerializationBinder binder = null)
    {
        var formatter = new BinaryFormatter();
        if (binder != null)
        {
            formatter.Binder = binder;
        }
        return formatter;
    }

    public static void Serialize(Stream stream, object obj)
    {
        CreateFormatter().Serialize(stream, obj);
    }

    public static byte[] Serialize(object obj)
    {
        using (var stream = new MemoryStream())
        {
            Serialize(stream, obj);
            return stream.ToArray();
        }
    }

    public static object Deserialize(Stream stream)
    {
        return CreateFormatter().Deserialize(stream);
    }

    public static object Deserialize(byte[] bytes)
    {
        return Deserialize(bytes, null);
    }

    public static object Deserialize(byte[] bytes, SerializationBinder binder)
    {
        using (var stream = new MemoryStream(bytes))
        {
            return CreateFormatter(binder).Deserialize(stream);
        }
    }

    public static T Deserialize<T>(Stream stream)
    {
        return (T)Deserialize(stream);
    }

    public static T Deserialize<T>(Stream stream, SerializationBinder binder)
    {
        return (T)CreateFormatter(binder).Deserialize(stream);
    }

    public static T Deserialize<T>(byte[] bytes)
    {
        return (T)Deserialize(bytes, null);
    }

    public static T Deserialize<T>(byte[] bytes, SerializationBinder binder)
    {
        return (T)Deserialize(bytes, binder);
    }

    public static T Unserialize<T>(Stream stream)
    {
        return Deserialize<T>(stream);
    }

    public static void SerializeToStream(Stream stream, object obj)
    {
        Serialize(stream, obj);
    }

    public static T DeserializeFromStream<T>(Stream stream)
    {
        return Deserialize<T>(stream);
    }

    public static byte[] SerializeObject(object obj)
    {
        return Serialize(obj);
    }

    public static object DeserializeObject(byte[] bytes)
    {
        return Deserialize(bytes, null);
    }

    public static object DeserializeObject(byte[] bytes, SerializationBinder binder)
    {
        return Deserialize(bytes, binder);
    }

    public static object DeserializeObject(Stream stream)
    {
        return Deserialize(stream);
    }

    public static string SerializeToBase64(object obj)
    {
        return Convert.ToBase64String(Serialize(obj));
    }

    public static object DeserializeFromBase64(string text)
    {
        return Deserialize(Convert.FromBase64String(text), null);
    }

    /// <summary>
    /// For a GZipStream that the caller opened (and closes, to flush it): the formatter writes and reads it in order,
    /// without seeking.
    /// </summary>
    public static void SerializeWithGZip(Stream gzipStream, object obj)
    {
        Serialize(gzipStream, obj);
    }

    public static T DeserializeWithGZip<T>(Stream gzipStream)
    {
        return Deserialize<T>(gzipStream);
    }

    public static T DeepClone<T>(T obj)
    {
        return Deserialize<T>(Serialize(obj));
    }

    public static T SerializeDeserialize<T>(T obj)
    {
        return DeepClone(obj);
    }

    /// <summary>
    /// Commands for plug-ins travel as serialized bytes.
    /// </summary>
    public static byte[] SerializePluginCommandObject(object command)
    {
        return Serialize(command);
    }

    /// <summary>
    /// Settings that need no compatibility decoding are plain serialized objects.
    /// </summary>
    public static object DecodeBinary(byte[] bytes)
    {
        return Deserialize(bytes, null);
    }
}
