using System.IO;
using System.Xml;
using System.Xml.Serialization;

public class XmlSerializationHelper
{
    public static string SerializeToXml<T0>(T0 instance)
    {
#pragma warning disable CA1305
        var serializer = new XmlSerializer(typeof(T0));
        using (var stringWriter = new StringWriter())
        {
            using (var xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings { Indent = true }))
            {
                serializer.Serialize(xmlWriter, instance, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                return stringWriter.ToString();
            }
        }
    }

    public static T0 DeserializeFromXml<T0>(string xml)
    {
        using (var stringReader = new StringReader(xml))
        {
            var serializer = new XmlSerializer(typeof(T0));
            return (T0)serializer.Deserialize(stringReader);
        }
    }
}
