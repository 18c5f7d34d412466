/*
 * Reads typed values from simple XML elements and checks that a reader sits on an expected
 * element, throwing XmlException on any mismatch. Integer arrays travel as space-separated text,
 * written by FormatIntArray and read by ReadIntArray.
 */
using System;
using System.Globalization;
using System.Text;
using System.Xml;

public static class XmlReaderHelpers {
    public static string ReadString(XmlReader reader) {
        // Each Read helper expects the reader on a start element. The first Read moves to its text
        // and the second moves past it, which for <a>text</a> leaves the reader on the end tag.
        reader.Read();
        string value = reader.Value;
        reader.Read();
        return value;
    }

    public static int ReadInt(XmlReader reader) {
        reader.Read();
        // int.Parse here uses the current culture, while ReadDouble fixes the invariant culture so
        // that a '.' decimal point parses under any locale.
        int value = int.Parse(reader.Value);
        reader.Read();
        return value;
    }

    public static double ReadDouble(XmlReader reader) {
        reader.Read();
        double value = double.Parse(reader.Value, CultureInfo.InvariantCulture);
        reader.Read();
        return value;
    }

    public static int[] ReadIntArray(XmlReader reader) {
        reader.Read();
        int[] value = ParseIntArray(reader.Value);
        reader.Read();
        return value;
    }

    static readonly char[] Separators = {' '};

    static int[] ParseIntArray(string text) {
        // Splitting on single spaces turns doubled or edge spaces into empty parts, and int.Parse
        // then throws FormatException; "4 8 15" gives [4, 8, 15].
        string[] parts = text.Split(Separators);
        int count = parts.Length;
        var values = new int[count];
        for (int i = 0; i < count; i++) values[i] = int.Parse(parts[i]);

        return values;
    }

    /// <summary>
    /// Throws XmlException unless the reader is on an element named tagName.
    /// </summary>
    public static void ExpectElement(XmlReader reader, string tagName) {
        if (reader.NodeType != XmlNodeType.Element) {
            ThrowInvalidStructure();
        }

        if (reader.Name != tagName) {
            // Reached only when the names differ, so ValidateTag always throws here, using the
            // shorter message when tagName is null or empty.
            ValidateTag(reader.Name, tagName);
        }
    }

    public static string FormatIntArray(int[] values) {
        var builder = new StringBuilder();
        foreach (int value in values) {
            builder.Append(value);
            builder.Append(' ');
        }

        // Drops the trailing separator; an empty array leaves the builder empty, so the result is
        // an empty string.
        if (builder.Length > 0) {
            builder.Remove(builder.Length - 1, 1);
        }
        return builder.ToString();
    }

    public static void ValidateTag(string actual, string expected) {
        if (string.IsNullOrEmpty(expected)) {
            throw new XmlException("Неверный тэг: " + actual);
        }

        if (actual != expected) {
            throw new XmlException("Неверный тэг: " + actual + " вместо " + expected);
        }
    }

    public static void ThrowInvalidStructure() {
        throw new XmlException("Неверная структура XML");
    }
}
