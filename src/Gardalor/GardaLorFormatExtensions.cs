using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Gardalor
{
    /// <summary>
    /// Writes and reads [Serializable] objects on a stream in the server's binary format.
    /// </summary>
    public static class GardaLorFormatExtensions
    {
        public static void SerializeGardaLorFormat(this Stream stream, object value)
        {
            new BinaryFormatter().Serialize(stream, value);
        }

        /// <summary>
        /// Reads one object; gives default(T) when the stream holds no object of type T.
        /// </summary>
        public static T DeserializeGardaLorFormatSafetyWithCast<T>(this Stream stream) where T : class
        {
            try
            {
                return new BinaryFormatter().Deserialize(stream) as T;
            }
            catch (SerializationException)
            {
                return null;
            }
        }
    }
}
