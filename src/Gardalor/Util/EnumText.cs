using System;

namespace Gardalor.Util
{
    /// <summary>
    /// An enum value as the text a header carries: its name in lower case (ContentEncoding.Gzip
    /// gives "gzip").
    /// </summary>
    public static class EnumText
    {
        public static string ToText(Enum value)
        {
            return value.ToString().ToLowerInvariant();
        }
    }
}
