/*
 * Immutable record of a plugin file name with its conditions and a DynamicRegistryPath. The
 * setters are private, so the values are fixed at construction.
 */
using System;
using Gardalor.Core.ExternalPlugins;

internal class PluginDescriptor
{
    string _fileName;
    PluginConditions _conditions;
    DynamicRegistryPath _environmentVariable;

    public PluginDescriptor(string fileName,
        PluginConditions conditions,
        DynamicRegistryPath environmentVariable)
    {
        // Names containing a backslash are rejected, while forward slashes pass. A null fileName
        // throws NullReferenceException here, and null conditions or environmentVariable are
        // stored as given.
        if (fileName.Contains("\\"))
        {
            throw new ArgumentException("fileName constains '\\' charecter.");
        }

        FileName = fileName;
        Conditions = conditions;
        EnvironmentVariable = environmentVariable;
    }

    public string FileName
    {
        get
        {
            return _fileName;
        }
        private set
        {
            _fileName = value;
        }
    }

    public PluginConditions Conditions
    {
        get
        {
            return _conditions;
        }
        private set
        {
            _conditions = value;
        }
    }

    public DynamicRegistryPath EnvironmentVariable
    {
        get
        {
            return _environmentVariable;
        }
        private set
        {
            _environmentVariable = value;
        }
    }
}
