using System;
using System.Globalization;
using System.Text;
using System.Xml;

public static class XmlReaderHelpers {
    /// <summary>
    /// Each reader moves onto the text node, takes its value, then moves one node further. The
    /// caller must be positioned on the start element.
    /// </summary>
    public static string ReadString(XmlReader a) {
        a.Read();
        string b = a.Value;
        a.Read();
        return b;
    }

    public static int ReadInt(XmlReader a) {
        a.Read();
        int b = int.Parse(a.Value);
        a.Read();
        return b;
    }

    public static double ReadDouble(XmlReader a) {
        a.Read();
        // Invariant culture so that "1.5" parses the same under every locale.
        double b = double.Parse(a.Value, CultureInfo.InvariantCulture);
        a.Read();
        return b;
    }

    public static int[] ReadIntArray(XmlReader a) {
        a.Read();
        int[] b = ParseIntArray(a.Value);
        a.Read();
        return b;
    }

    static readonly char[] Separators = {' '};

    /// <summary>
    /// Splits on single spaces only, so a double or trailing space yields an empty item and
    /// int.Parse throws.
    /// </summary>
    static int[] ParseIntArray(string a) {
        string[] b = a.Split(Separators);
        int c = b.Length;
        var d = new int[c];
        for (int e = 0; e < c; e++) d[e] = int.Parse(b[e]);

        return d;
    }

    /// <summary>
    /// Throws XmlException unless the reader is on an element named b.
    /// </summary>
    public static void ExpectElement(XmlReader a, string b) {
        if (a.NodeType != XmlNodeType.Element) {
            ThrowInvalidStructure();
        }

        if (a.Name != b) {
            ValidateTag(a.Name, b);
        }
    }

    /// <summary>
    /// Trailing separator is removed so ParseIntArray can read the output back. An empty array
    /// gives an empty string.
    /// </summary>
    public static string FormatIntArray(int[] a) {
        var b = new StringBuilder();
        foreach (int e in a) {
            b.Append(e);
            b.Append(' ');
        }

        if (b.Length > 0) {
            b.Remove(b.Length - 1, 1);
        }
        return b.ToString();
    }

    /// <summary>
    /// An empty expected tag always throws, even when the names match.
    /// </summary>
    public static void ValidateTag(string a, string b) {
        if (string.IsNullOrEmpty(b)) {
            throw new XmlException("Неверный тэг: " + a);
        }

        if (a != b) {
            throw new XmlException("Неверный тэг: " + a + " вместо " + b);
        }
    }

    public static void ThrowInvalidStructure() {
        throw new XmlException("Неверная структура XML");
    }
}
