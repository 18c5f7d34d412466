/// <summary>
/// Computes a 32-bit FNV-1a hash over each UTF-16 char. Null returns 0, and an empty string returns
/// 2166136261.
/// </summary>
internal sealed class StringHasher
{
	internal static uint ComputeFnv1aHash(string value)
	{
		uint result = default(uint);
		if (value != null)
		{
			result = 2166136261u;
			for (int i = 0; i < value.Length; i++)
			{
				result = (value[i] ^ result) * 16777619u;
			}
		}
		return result;
	}
}
