using System;
using System.Linq;

/// <summary>
/// расширения для доступа к версии схемы для типов
/// </summary>
public static class SchemaVersionExtensions
{
    /// <summary>
    /// Reads the schema version from a SchemaAttribute on the type, inherited attributes included.
    /// </summary>
    public static int GetSchemaVersion(this Type type)
    {
        if (type == null)
        {
            throw new ArgumentNullException("type");
        }

        // Passing true also searches base classes, so a derived type without its own attribute
        // reports its ancestor's version.
        var ob = type.GetCustomAttributes(true).FirstOrDefault(x => x is SchemaAttribute);

        // A type without the attribute is an error, not version zero.
        if (ob == null)
        {
            throw new Gardalor.Schema.SchemaAttributeNotFoundException();
        }

        return ((SchemaAttribute)ob).Version;
    }
}
