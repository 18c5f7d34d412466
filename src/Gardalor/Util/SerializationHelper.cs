/*
 * Static wrappers over BinarySerializer in three styles: plain calls that let exceptions through,
 * Try variants that log any exception through LogHost and return null, and a comparison that
 * judges objects equal when their serialized bytes match. A null from a Try variant does not by
 * itself show that the call failed, so callers that need to know must look elsewhere than the
 * return value.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Gardalor.Util
{
    [Obsolete("Use the CommonTools.SerializationHelper instead 21.12.2017")]
    public static class SerializationHelper
    {
        public static byte[] Serialize(object obj)
        {
            return BinarySerializer.Serialize(obj);
        }

        public static object Deserialize(byte[] bytes, SerializationBinder sb)
        {
            // Rejects null bytes and a null binder up front; the binder is then passed on to
            // BinarySerializer.
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            if (sb == null)
                throw new ArgumentNullException("sb");

            return BinarySerializer.Deserialize<object>(bytes, sb);
        }

        public static object Deserialize(byte[] bytes)
        {
            if (bytes == null)
                throw new ArgumentNullException("bytes");

            return BinarySerializer.Deserialize(bytes);
        }

       public static T Deserialize<T>(byte[] bytes) where T : class
        {
            // Unlike the other Deserialize overloads, bytes is not checked for null here; the
            // double cast throws InvalidCastException when the result is not a T.
            return (T)(object)BinarySerializer.Deserialize(bytes);
        }

        public static byte[] TrySerialize(object obj)
        {
            try
            {
                return BinarySerializer.SerializeObject(obj);
            }
            catch (Exception ex)
            {
                // Every exception type is caught, logged with an empty message and turned into a
                // null return; the same pattern repeats in each Try method below.
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        public static string TrySerializeBase64(object obj)
        {
            try
            {
                return BinarySerializer.SerializeToBase64(obj);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        public static object TryDeserializeBase64(string str)
        {
            try
            {
                return BinarySerializer.DeserializeFromBase64(str);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        public static object TryDeserialize(byte[] bytes, SerializationBinder sb)
        {
            try
            {
                return BinarySerializer.DeserializeObject(bytes, sb);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        public static object TryDeserialize(byte[] bytes)
        {
            try
            {
                return BinarySerializer.DeserializeObject(bytes);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        public static object TryDeserialize(MemoryStream stream)
        {
            try
            {
                // Reads from the stream as given, without changing its position first.
                return BinarySerializer.DeserializeObject(stream);
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Empty);
            }

            return null;
        }

        // Сравнить два объекта (с возможной сериализацией)
        public static bool CompareObjectsByBinarySerialization(object obj1, object obj2)
        {
            // Equality is byte-for-byte equality of the two serialized forms: a length mismatch
            // returns false at once, otherwise the first differing byte does. Unlike the Try
            // methods, failures are logged and rethrown.
            try
            {
                var bytes1 = Serialize(obj1);
                var bytes2 = Serialize(obj2);

                if (bytes1.Length != bytes2.Length)
                {
                    return false;
                }

                for (var i = 0; i < bytes1.Length; i++)
                {
                    if (bytes1[i] != bytes2[i])
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error when comparing objects.SDH42543LJ.");
                throw;
            }
        }
    }
}
