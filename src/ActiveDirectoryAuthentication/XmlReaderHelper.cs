/*
 * Low-level helpers for reading and writing simple XML elements whose content is a single text
 * value. The Read methods expect the reader on a start tag, step onto the text, take its value,
 * and step once more onto the end tag. Integer lists are stored as space-separated text, built by
 * JoinInts and parsed by ParseInts. The validation helpers throw XmlException on an unexpected
 * node or tag.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Xml;

    public static class XmlReaderHelper
    {
        private static readonly char[] Separators = { ' ' };

        /// <summary>
        /// Starting on the start tag of &lt;a&gt;x&lt;/a&gt;, this returns "x" and leaves the
        /// reader on the closing tag.
        /// </summary>
        public static string ReadString(XmlReader reader)
        {
            reader.Read();
            var value = reader.Value;
            reader.Read();
            return value;
        }

        public static int ReadInt(XmlReader reader)
        {
            reader.Read();
            // Parses with the current culture, unlike ReadDouble, which uses the invariant culture
            // so that a decimal point parses the same everywhere.
            var val = int.Parse(reader.Value);
            reader.Read();
            return val;
        }

        public static double ReadDouble(XmlReader reader)
        {
            reader.Read();
            var val = double.Parse(reader.Value, CultureInfo.InvariantCulture);
            reader.Read();
            return val;
        }

        public static int[] ReadIntArray(XmlReader xmlReader)
        {
            xmlReader.Read();
            var val = ParseInts(xmlReader.Value);
            xmlReader.Read();
            return val;
        }

        private static int[] ParseInts(string str)
        {
            // Split keeps empty entries, so a double or trailing space yields an empty string that
            // int.Parse rejects with FormatException. For example, "4 8 15" becomes [4, 8, 15].
            var strings = str.Split(Separators);
            var count = strings.Length;
            var ints = new int[count];
            for (var i = 0; i < count; ++i)
            {
                ints[i] = int.Parse(strings[i]);
            }

            return ints;
        }

        public static void ExpectElement(XmlReader xmlReader, string expectedTag)
        {
            if (xmlReader.NodeType != XmlNodeType.Element)
            {
                ThrowInvalidStructure();
            }

            // Both checks throw, so a normal return means the reader is on the expected element.
            if (xmlReader.Name != expectedTag)
            {
                ThrowInvalidTag(xmlReader.Name, expectedTag);
            }
        }

        /// <summary>
        /// [4, 8, 15] becomes "4 8 15", the format ParseInts reads back. An empty array leaves the
        /// builder empty, so the trailing-space removal throws ArgumentOutOfRangeException.
        /// </summary>
        public static string JoinInts(int[] values)
        {
            var sb = new StringBuilder();
            foreach (var value in values)
            {
                sb.Append(value);
                sb.Append(' ');
            }

            // Removes last ' '.
            sb.Remove(sb.Length - 1, 1);
            return sb.ToString();
        }

        public static void ThrowInvalidTag(string str, string tag)
        {
            // With no expected tag, any name throws; otherwise this throws only when the names
            // differ and returns quietly when they match.
            if (string.IsNullOrEmpty(tag))
            {
                throw new XmlException("Invalid tag: " + str);
            }

            if (str != tag)
            {
                throw new XmlException("Invalid tag: " + str + " instead " + tag);
            }
        }

        public static void ThrowInvalidStructure()
        {
            throw new XmlException("Invalid XML structure");
        }
    }
}
