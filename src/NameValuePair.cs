/*
 * Pairs a name string with a value string, both fixed at construction in readonly fields; null is
 * stored as given.
 */
using System;

public class NameValuePair
{
    private readonly String name;
    private readonly String value;

    public String Name
    {
        get
        { return name; }
    }

    public String Value
    {
        get
        { return value; }
    }

    public NameValuePair(String name, String value)
    {
        this.name = name;
        this.value = value;
    }
}
