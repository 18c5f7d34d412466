// Stand-in for the outside CommonTools library (namespace CommonTools): only the members that src/ calls.
using System;

namespace CommonTools
{
    /// <summary>
    /// Helpers over any comparable type.
    /// </summary>
    public static class MathComparableUtils<T> where T : IComparable<T>
    {
        /// <summary>
        /// Returns value limited to the range [min, max].
        /// </summary>
        public static T Clamp(T value, T min, T max)
        {
            if (value.CompareTo(min) < 0)
                return min;
            if (value.CompareTo(max) > 0)
                return max;
            return value;
        }
    }

    public static class WebUtils
    {
        /// <summary>
        /// The address of the service on the given host and port, e.g. http://127.0.0.1:8080.
        /// </summary>
        public static string GetServiceDefaultUrl(string host, int port)
        {
            return string.Format("http://{0}:{1}", host, port);
        }
    }
}
