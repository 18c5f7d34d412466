/// <summary>
/// Computes a 32-bit FNV-1a hash over a string's UTF-16 chars; null gives 0 and empty gives
/// 2166136261.
/// </summary>
internal sealed class FnvHasher
{
    internal static uint ComputeHash(string text)
    {
        var hash = 0u;
        if (text != null)
        {
            hash = 2166136261u;
            for (var i = 0; i < text.Length; i++)
            {
                hash = (text[i] ^ hash) * 16777619u;
            }
        }

        return hash;
    }
}
