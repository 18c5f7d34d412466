/*
 * Reads and checks simple XML elements through XmlReader, and writes int arrays as space-separated
 * text. The Read*Element methods expect the reader on an element whose content is one text node.
 * They step onto that text, parse its Value, then step once more onto the following node, such as
 * the end tag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

public static class XmlReaderExtensions
{
    public static string ReadStringElement(XmlReader reader)
    {
        reader.Read();
        string retValue = reader.Value;
        reader.Read();
        return retValue;
    }

    public static int ReadIntElement(XmlReader reader)
    {
        reader.Read();
        int retValue = int.Parse(reader.Value);
        reader.Read();
        return retValue;
    }

    public static double ReadDoubleElement(XmlReader reader)
    {
        reader.Read();
        // Invariant culture makes "." the decimal separator whatever the thread culture is.
        double retValue = double.Parse(reader.Value, CultureInfo.InvariantCulture);
        reader.Read();
        return retValue;
    }

    private static readonly char[] ints_delimiters = new char[] { ' ' };

    public static int[] ReadIntArrayElement(XmlReader reader)
    {
        reader.Read();
        int[] retValue = ParseInts(reader.Value);
        reader.Read();
        return retValue;
    }

    private static int[] ParseInts(string xmlFormat)
    {
        // Splits on single spaces, so "1 2 3" gives three ints. Doubled, leading or trailing
        // spaces, or an empty string, produce empty tokens that int.Parse rejects with
        // FormatException.
        string[] stringInts = xmlFormat.Split(ints_delimiters);
        int countInts = stringInts.Length;
        int[] retVal = new int[countInts];
        for (int i = 0; i < countInts; i++)
        {
            retVal[i] = int.Parse(stringInts[i]);
        }
        return retVal;
    }

    public static void ExpectElement(XmlReader reader, string tag)
    {
        if (reader.NodeType != XmlNodeType.Element)
            ThrowBadXmlStruct();
        // ValidateTag is reached only on a mismatch, so here it always throws.
        if (reader.Name != tag)
            ValidateTag(reader.Name, tag);
    }

    public static string JoinIntArray(int[] ints)
    {
        // For {1, 2, 3} the loop builds "1 2 3 " and the trailing space is then removed; an empty
        // array gives "".
        StringBuilder builder = new StringBuilder();
        foreach (int val in ints)
        {
            builder.Append(val);
            builder.Append(' ');
        }
        //Удаление последнего лишнего пробела
        if (builder.Length > 0)
            builder.Remove(builder.Length - 1, 1);
        return builder.ToString();
    }

    public static void ValidateTag(string tag, string dest)
    {
        if (string.IsNullOrEmpty(dest))
            throw new XmlException("Неверный тэг: " + tag);
        if (tag != dest)
            throw new XmlException("Неверный тэг: " + tag + " вместо " + dest);
    }

    public static void ThrowBadXmlStruct()
    {
        throw new XmlException("Неверная структура XML");
    }
}
