using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Contains method to read/write typed classes using XmlSerializer
/// </summary>
public class XmlSerializationHelper
{
    /// <summary>
    /// Serialize an object instance of type <typeparamref name="T"/> to an XML string.
    /// </summary>
    /// <typeparam name="T">Serialization type argument. Must be a compatible with XmlSerializer</typeparam>
    /// <param name="obj">Object of type <typeparamref name="T"/>. Can be null</param>
    /// <returns>Indented XML text without namespace declarations</returns>
    /// <exception cref="System.InvalidOperationException">If error occurs when serializing <paramref name="obj"/>. 
    /// See InnerException for more details</exception>
    public static string SerializeToXml<T>(T obj)
    {          
        // A new XmlSerializer is built on each call.
        XmlSerializer xmlFormatter = new XmlSerializer(typeof(T));

        using (StringWriter sw = new StringWriter())
        {
            XmlWriterSettings xmlSettings = new XmlWriterSettings();
            xmlSettings.Indent = true;
            using (XmlWriter xw = XmlWriter.Create(sw, xmlSettings))
            {
                // The empty-namespace table stops the default xsi and xsd namespace declarations
                // from being written on the root element.
                xmlFormatter.Serialize(xw, obj, new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty }));
                return sw.ToString();
            }
        }
    }

    /// <summary>
    /// Deserialize an object instance of type <typeparamref name="T"/> from an XML string.
    /// </summary>
    /// <typeparam name="T">Deserialization type argument. Must be a compatible with XmlSerializer</typeparam>
    /// <param name="xmlString">XML text</param>
    /// <returns>Deserialized instance of type <typeparamref name="T"/>. Can be null</returns>
    /// <exception cref="System.InvalidOperationException">If error occurs when deserializing the text. 
    /// See InnerException for more details</exception>
    public static T DeserializeFromXml<T>(string xmlString)
    {
        // The whole string must hold a single root element of type T. Otherwise Deserialize throws
        // InvalidOperationException.
        using (StringReader sr = new StringReader(xmlString))
        {
            //deserialize from xml
            XmlSerializer xmlFormatter = new XmlSerializer(typeof(T));
            return (T)xmlFormatter.Deserialize(sr);
        }
    }
}
