/// <summary>
/// Implements basic hashing for strings.
/// </summary>
internal sealed class FnvHash
{
    /// <summary>
    /// Calculate 32-bit hashcode by FNV-1a.
    /// </summary>
    /// <param name="value">Value to hash.</param>
    /// <returns>Hashcode value.</returns>
    internal static uint ComputeHash(string value)
    {
        uint hash = 0;

        unchecked
        {
            // A null string hashes to 0, while an empty string hashes to the offset basis.
            if (value == null)
            {
                return hash;
            }

            const uint fnvPrime = 0x01000193;
            const uint offsetBasis = 0x811C9DC5;

            hash = offsetBasis;

            int charsCount = value.Length;
            for (var i = 0; i < charsCount; ++i)
            {
                // Each UTF-16 char is XORed in as a whole 16-bit value, not byte by byte, so
                // non-ASCII text hashes differently from byte-wise FNV-1a.
                hash = (value[i] ^ hash) * fnvPrime;
            }
        }

        return hash;
    }
}
