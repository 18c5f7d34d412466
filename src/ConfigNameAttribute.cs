/*
 * Attribute that attaches a config name to a class; AllowMultiple lets one class carry several
 * names, each given through the constructor.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
public class ConfigNameAttribute : Attribute
{
    private string _name;
    
    public ConfigNameAttribute( string name )
    {
        Name = name;
    }
    
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }
}
