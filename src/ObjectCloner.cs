using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Deep copies of [Serializable] objects, made by writing them out and reading them back.
/// </summary>
public static class ObjectCloner
{
    public static T DeepClone<T>(T value)
    {
        if (value == null)
            return value;
        using (var stream = new MemoryStream())
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, value);
            stream.Position = 0;
            return (T)formatter.Deserialize(stream);
        }
    }

    public static T DeepCopy<T>(T value)
    {
        return DeepClone(value);
    }

    public static T CloneValue<T>(T value)
    {
        return DeepClone(value);
    }

    /// <summary>
    /// Gives null where the value cannot be written or read back.
    /// </summary>
    public static T GetDeepCopyViaReSerializationDangerousWithNullableReturn<T>(T value) where T : class
    {
        try
        {
            return DeepClone(value);
        }
        catch (SerializationException)
        {
            return null;
        }
    }
}
