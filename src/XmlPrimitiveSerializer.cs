/*
 * Static helpers for hand-written XmlReader parsing. They read element text as a string, int,
 * double or space-separated int array, join int arrays into that same text form, and throw
 * XmlException on an unexpected tag or structure.
 */
using System.Globalization;
using System.Text;
using System.Xml;

public static class XmlPrimitiveSerializer
{
    private static readonly char[] SpaceSeparator = new char[]{' '};
	
    /// <summary>
    /// Expects the reader on a start tag: the first Read moves to the text node, and the second
    /// moves to the end tag, where the reader is left.
    /// </summary>
    public static string ReadStringElement(XmlReader reader)
    {
        reader.Read();
        string result = reader.Value;
        reader.Read();
        return result;
    }

    public static int ReadIntElement(XmlReader reader)
    {
        reader.Read();
        int result = int.Parse(reader.Value);
        reader.Read();
        return result;
    }

    public static double ReadDoubleElement(XmlReader reader)
    {
        reader.Read();
        // InvariantCulture expects '.' as the decimal separator whatever the machine's locale is.
        double result = double.Parse(reader.Value, CultureInfo.InvariantCulture);
        reader.Read();
        return result;
    }

    public static int[] ReadIntArrayElement(XmlReader reader)
    {
        reader.Read();
        int[] result = ReadArray(reader.Value);
        reader.Read();
        return result;
    }

	private static int[] ReadArray(string str)
	{
		// Splitting on single spaces means doubled, leading or trailing spaces produce empty
		// items, which int.Parse rejects; "1 2 3" gives [1, 2, 3].
		string[] items = str.Split(SpaceSeparator);
		int amount = items.Length;
		int[] array = new int[amount];
		for (int i = 0; i < amount; i++)
		{
			array[i] = int.Parse(items[i]);
		}
		return array;
	}

    public static void ReadExpectedElement(XmlReader reader, string tagName)
    {
        if (reader.NodeType != XmlNodeType.Element)
            ThrowInvalidStructure();
        if (reader.Name != tagName)
            ThrowIfInvalidTag(reader.Name, tagName);
    }

	public static string JoinIntArray(int[] array)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			int value = array2[i];
			stringBuilder.Append(value);
			stringBuilder.Append(' ');
		}
		// Drops the space appended after the last value, so [1, 2] gives "1 2"; an empty array
		// leaves nothing to remove.
		if (stringBuilder.Length > 0)
			stringBuilder.Remove(stringBuilder.Length - 1, 1);
		return stringBuilder.ToString();
	}

    public static void ThrowIfInvalidTag(string value, string tagExpected)
    {
        // A null or empty expectation means any tag reaching this point is invalid, which is how
        // BaseXmlParser reports names missing from its routine table.
        if (string.IsNullOrEmpty(tagExpected))
            throw new XmlException("Invalid tag: " + value);
        if (value != tagExpected)
            throw new XmlException("Invalid tag: " + value + " instead " + tagExpected);
    }

    public static void ThrowInvalidStructure()
    {
        throw new XmlException("Invalid XML structure");
    }
}
