/*
 * Converts a DateTime to Unix seconds; Unspecified kinds count as local time.
 */
using System;

namespace Gardalor.Util
{
    public static class DateTimeExtension
    {
        public static long ToUnixTimeSeconds(this DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }
    }
}
