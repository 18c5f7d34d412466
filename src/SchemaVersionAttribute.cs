/*
 * Marks a class with an integer schema version, read back by GetSchemaVersion.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
internal class SchemaVersionAttribute : Attribute
{
    public int Version { get; private set; }

    public SchemaVersionAttribute(int version)
    {
        Version = version;
    }
}
