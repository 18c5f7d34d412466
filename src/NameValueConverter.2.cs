/*
 * Converts between a dictionary of string arrays and a NameValueCollection, where one key can hold
 * several values.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

public static class NameValueConverter
{
    public static NameValueCollection ToNameValueCollection(Dictionary<string, string[]> dictionary)
    {
        NameValueCollection nameValueCollection = new NameValueCollection();
        foreach (string header in dictionary.Keys)
        {
            // Each value is added under the same key, so {"A": ["1","2"]} becomes key A with
            // values 1 and 2, while a key with an empty array adds nothing.
            foreach (string headerValue in dictionary[header])
            {
                nameValueCollection.Add(header, headerValue);
            }
        }

        return nameValueCollection;
    }

    public static Dictionary<string, string[]> ToDictionary(NameValueCollection nameValueCollection)
    {
        Dictionary<string, string[]> dictionary = new Dictionary<string, string[]>();
        foreach (string key in nameValueCollection.AllKeys)
        {
            string[] values = nameValueCollection.GetValues(key);
            // Keys whose values are null are skipped.
            if (values != null)
            {
                dictionary.Add(key, values);
            }
        }

        return dictionary;
    }
}
