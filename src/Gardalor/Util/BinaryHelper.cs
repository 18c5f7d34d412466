namespace Gardalor.Util
{
    /// <summary>
    /// Searches in byte arrays.
    /// </summary>
    public static class BinaryHelper
    {
        /// <summary>
        /// The index of the first place, from startIndex within count bytes, where pattern starts
        /// whole; -1 if none. A range past the array's end ends at the end.
        /// </summary>
        public static int FindArray(byte[] bytes, byte[] pattern, int startIndex, int count)
        {
            int end = System.Math.Min(bytes.Length, startIndex + count) - pattern.Length;
            for (int i = startIndex; i <= end; i++)
            {
                int j = 0;
                while (j < pattern.Length && bytes[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Whether the count bytes from startIndex are all zero; false if they are not all within
        /// the array.
        /// </summary>
        public static bool IsZeroBytes(byte[] bytes, int startIndex, int count)
        {
            if (startIndex < 0 || startIndex + count > bytes.Length)
                return false;
            for (int i = startIndex; i < startIndex + count; i++)
            {
                if (bytes[i] != 0)
                    return false;
            }
            return true;
        }
    }
}
