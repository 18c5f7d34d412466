/*
 * Base for parsers that read an element's child tags into a TInfo value and then pass it to the
 * target object's Fill. ReadFromXml reads nodes until the first end element and sends each start
 * element, by name, to a handler from the subclass's ReadRoutines table. Unknown names and any
 * other node type throw XmlException.
 */
using System.Xml;

namespace Gardalor.ParserXml
{

    public abstract class BaseXmlParser<T, TInfo>
        where T : IFillable<TInfo>
        where TInfo : new()

    {
        /// <summary>
        /// Handlers take info by ref, so a struct TInfo is updated in place rather than through a
        /// copy.
        /// </summary>
        public delegate void ReadTagInfo(XmlReader reader, ref TInfo info);

        protected abstract System.Collections.Generic.Dictionary<string, ReadTagInfo> ReadRoutines { get; }

        /// <summary>
        /// Полновесный вариант
        /// </summary>
        public void ReadFromXml(XmlReader reader, T createdObject)
        {
            TInfo info = new TInfo();
            SetDefaultParams(ref info);
            while (reader.Read())
            {
                // The first end element reached is treated as the parent's closing tag, so each
                // handler must consume its own element up to and including its end tag.
                if (reader.NodeType == XmlNodeType.EndElement)
                    break;

                else if (reader.NodeType == XmlNodeType.Element)
                {
                    ReadTag(reader, ref info);
                }
                else
                    XmlPrimitiveSerializer.ThrowInvalidStructure();
            }

            createdObject.Fill(info);
        }

        private void ReadTag(XmlReader reader, ref TInfo info)
        {
            ReadTagInfo readHandler;
            if (ReadRoutines.TryGetValue(reader.Name, out readHandler))
            {
                readHandler(reader, ref info);
            }
            else
                XmlPrimitiveSerializer.ThrowIfInvalidTag(reader.Name, null);
        }

        /// <summary>
        /// С параметрами по умолчанию, которые можно не передавать
        /// </summary>
        protected virtual void SetDefaultParams(ref TInfo info)
        {

        }
    }
}
