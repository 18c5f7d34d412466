/*
 * Converts in both directions between a NameValueCollection and a dictionary that maps each name
 * to its array of values.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

public static class NameValueConverter
{
    public static NameValueCollection ToNameValueCollection(Dictionary<string, string[]> dict)
    {
        var output = new NameValueCollection();

        foreach (var name in dict.Keys)
        {
            // Each value is added separately, so a key with two values keeps both under one name,
            // and a key with an empty array adds nothing.
            foreach (var value in dict[name]) {
                output.Add(name, value);
            }
        }

        return output;
    }

    public static Dictionary<string, string[]> ToDictionary(NameValueCollection collection)
    {
        var dict = new Dictionary<string, string[]>();

        foreach (string key in collection.AllKeys)
        {
            var values = collection.GetValues(key);
            // Keys without values return null here and are left out of the dictionary.
            if (values != null)
            {
                dict.Add(key, values);
            }
        }

        return dict;
    }

}
