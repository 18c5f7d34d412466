/*
 * Converts objects of a given type to and from XML strings using XmlSerializer. Serialization
 * writes indented output, and deserialization casts the result back to the requested type.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Serialization;

public class XmlSerializationHelper
{
    public static string Serialize<T>(T objectToSerialize) {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using(StringWriter stringWriter = new StringWriter()) {
            using(XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings {
                Indent = true
            })) {
                // The namespace list holding only the empty name stops the default xsi and xsd
                // declarations from being written on the root element.
                serializer.Serialize(xmlWriter, objectToSerialize, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                return stringWriter.ToString();
            }
        }
    }

    /// <summary>
    /// Builds a new serializer for T on each call. XML whose root element does not fit T makes
    /// Deserialize throw.
    /// </summary>
    public static T Deserialize<T>(string xml) {
        using(StringReader stringReader = new StringReader(xml)) {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            return (T)serializer.Deserialize(stringReader);
        }
    }
}
