/*
 * Reads and writes simple element values for hand-written XML parsing. Each Read helper expects
 * the reader to sit on an element start. It moves to the text node, takes its value, then moves
 * once more past it. Integer arrays are stored as single-space-separated text, and ValidateElement
 * with the Throw helpers rejects unexpected nodes with XmlException.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

public static class XmlReaderHelper
{
    private static readonly char[] SpaceSeparator = new char[] { ' ' };

    public static string ReadString(XmlReader xr) {
        xr.Read();
        string value = xr.Value;
        xr.Read();
        return value;
    }

    /// <summary>
    /// int.Parse here uses the current culture, whereas ReadDouble parses with the invariant
    /// culture.
    /// </summary>
    public static int ReadInt(XmlReader xr) {
        xr.Read();
        int value = int.Parse(xr.Value);
        xr.Read();
        return value;
    }

    public static double ReadDouble(XmlReader xr) {
        xr.Read();
        double value = Double.Parse(xr.Value, CultureInfo.InvariantCulture);
        xr.Read();
        return value;
    }

    public static int[] ReadIntArray(XmlReader xr) {
        xr.Read();
        int[] ints = ParseIntArray(xr.Value);
        xr.Read();
        return ints;
    }

    /// <summary>
    /// Splits on each single space. For example, "1 2 3" gives [1, 2, 3], but a doubled space
    /// yields an empty entry and int.Parse throws.
    /// </summary>
    private static int[] ParseIntArray(string s) {
        string[] split = s.Split(SpaceSeparator);
        int length = split.Length;
        int[] ints = new int[length];
        for(int i = 0; i < length; ++i) {
            ints[i] = int.Parse(split[i]);
        }

        return ints;
    }

    /// <summary>
    /// ThrowIfTagMismatch is reached only when the names differ, so it always throws from here.
    /// </summary>
    public static void ValidateElement(XmlReader xr, string node) {
        if(xr.NodeType != XmlNodeType.Element) {
            ThrowInvalidStructure();
        }

        if(xr.Name != node) {
            ThrowIfTagMismatch(xr.Name, node);
        }
    }

    /// <summary>
    /// Writes each value followed by a space, then trims the final space. For example, [1, 2, 3]
    /// gives "1 2 3", which ParseIntArray reads back, and an empty array gives an empty string.
    /// </summary>
    public static string FormatIntArray(int[] value) {
        StringBuilder flagsStr = new StringBuilder();
        foreach(var flag in value) {
            flagsStr.Append(flag);
            flagsStr.Append(' ');
        }

        if(flagsStr.Length > 0) {
            flagsStr.Remove(flagsStr.Length - 1, 1);
        }

        return flagsStr.ToString();
    }

    /// <summary>
    /// An empty expected name throws a message naming only the found tag. Otherwise a mismatch
    /// names both tags.
    /// </summary>
    public static void ThrowIfTagMismatch(string xmlElement, string node) {
        if(string.IsNullOrEmpty(node)) {
            throw new XmlException("Неверный тэг: " + xmlElement);
        }

        if(xmlElement != node) {
            throw new XmlException("Неверный тэг: " + xmlElement + " вместо " + node);
        }
    }

    public static void ThrowInvalidStructure() {
        throw new XmlException("Неверная структура XML");
    }
}
