/*
 * Converts objects to and from XML strings with XmlSerializer for type T; serialized output is
 * indented and has no default namespace declarations.
 */
using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class XmlSerializationHelper
{
    public static string SerializeToXml<T>(T instance)
    {
#pragma warning disable CA1305
        var serializer = new XmlSerializer(typeof(T));
        using (var stringWriter = new StringWriter())
        {
            using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = true }))
            {
                // A namespace list holding only XmlQualifiedName.Empty stops the serializer from
                // adding the default xsi and xsd declarations to the root element.
                serializer.Serialize(xmlWriter, instance, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                return stringWriter.ToString();
            }
        }
    }

    public static T DeserializeFromXml<T>(string xml)
    {
        using (var stringReader = new StringReader(xml))
        {
            var serializer = new XmlSerializer(typeof(T));
            // Text that is not valid XML for T makes Deserialize throw InvalidOperationException.
            return (T)serializer.Deserialize(stringReader);
        }
    }
}
