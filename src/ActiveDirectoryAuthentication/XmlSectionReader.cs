/*
 * Base for readers that fill a target from one XML section, dispatching each child element to a
 * handler chosen by tag name. ReadInto builds a fresh TInfo, lets subclasses preset it, reads
 * child elements until the section's end tag, and then passes the filled info to target.Fill.
 */
namespace ActiveDirectoryAuthentication
{
    using System.Collections.Generic;
    using System.Xml;

    using Gardalor;

    public abstract class XmlSectionReader<TTarget, TInfo> where TTarget : IFillable<TInfo>
        where TInfo : new()
    {
        public delegate void ElementHandler(XmlReader reader, ref TInfo info);

        protected abstract Dictionary<string, ElementHandler> GetHandlers();

        public void ReadInto(XmlReader reader, TTarget target)
        {
            var info = new TInfo();
            InitializeInfo(ref info);

            // The first EndElement seen ends the section, so each handler must leave the reader on
            // its own element's end tag, as the XmlReaderHelper Read methods do. Any node other
            // than an element, including whitespace the reader reports, throws.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement)
                {
                    break;
                }

                if (reader.NodeType == XmlNodeType.Element)
                {
                    ReadElement(reader, ref info);
                }
                else
                {
                    XmlReaderHelper.ThrowInvalidStructure();
                }
            }

            target.Fill(info);
        }

        /// <summary>
        /// info is passed by ref so handlers can update a value-type TInfo in place; an unknown tag
        /// throws with the tag's name.
        /// </summary>
        private void ReadElement(XmlReader reader, ref TInfo info)
        {
            ElementHandler handler;
            if (GetHandlers().TryGetValue(reader.Name, out handler))
            {
                handler(reader, ref info);
            }
            else
            {
                XmlReaderHelper.ThrowInvalidTag(reader.Name, null);
            }
        }

        protected virtual void InitializeInfo(ref TInfo info)
        {
        }
    }
}
