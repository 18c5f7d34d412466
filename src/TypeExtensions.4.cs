/*
 * Reads the schema version from a type's SchemaVersionAttribute, inherited ones included, throwing
 * ArgumentNullException for null and SchemaAttributeNotFoundException when the attribute is
 * missing.
 */
using Gardalor.Schema;
using System;
using System.Linq;

public static class TypeExtensions
{
    public static int GetSchemaVersion(this Type type)
    {
        if (type == null)
            throw new ArgumentNullException("type");
        var attrib = type.GetCustomAttributes(true).FirstOrDefault(x => x is SchemaVersionAttribute);

        if (attrib == null)
        {
            throw new SchemaAttributeNotFoundException();
        }
        return ((SchemaVersionAttribute)attrib).Version;
    }
}
