/*
 * Reads the schema version from a type's SchemaVersionAttribute.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Linq;

    using Gardalor.Schema;

    public static class SchemaAttributeExtensions
    {
        public static int GetSchemaVersion(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // Inherited attributes are included; if several match, the first one returned by
            // reflection is used.
            object attr = type.GetCustomAttributes(true)
                .FirstOrDefault(x => x is SchemaVersionAttribute);
            if (attr == null)
            {
                // A type without the attribute throws instead of falling back to a default
                // version.
                throw new SchemaAttributeNotFoundException();
            }

            return ((SchemaVersionAttribute)attr).Version;
        }
    }
}
