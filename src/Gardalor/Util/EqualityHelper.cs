using System;

namespace Gardalor.Util
{
    /// <summary>
    /// Comparisons of configuration objects and byte buffers.
    /// </summary>
    public static class EqualityHelper
    {
        /// <summary>
        /// Two objects are the same when their serialized forms are equal, so whole object graphs (channels,
        /// maps, groups) compare by value without calling their Equals.
        /// </summary>
        public static bool AreObjectsTheSame(object first, object second)
        {
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null || first.GetType() != second.GetType())
                return false;
            return AreBytesEquals(BinarySerializer.Serialize(first), BinarySerializer.Serialize(second));
        }

        public static bool AreBytesEquals(byte[] first, byte[] second)
        {
            if (ReferenceEquals(first, second))
                return true;
            if (first == null || second == null || first.Length != second.Length)
                return false;
            for (int i = 0; i < first.Length; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A buffer is empty when it holds no bytes or only zero bytes (unwritten space in a file).
        /// </summary>
        public static bool IsBytesEmpty(byte[] bytes)
        {
            if (bytes == null)
                return true;
            foreach (byte b in bytes)
            {
                if (b != 0)
                    return false;
            }
            return true;
        }
    }
}
