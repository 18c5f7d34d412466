/// <summary>
/// Computes a 32-bit FNV-1a hash over the string's UTF-16 chars. Null gives 0 and an empty string
/// gives the offset basis.
/// </summary>
internal sealed class FnvHash {
    internal static uint ComputeHash(string text) {
        uint hash = default;

        if (text != null) {
            hash = 2166136261;

            for (int i = 0; i < text.Length; i++) {
                hash = (text[i] ^ hash) * 16777619u;
            }
        }
        return hash;
    }
}
