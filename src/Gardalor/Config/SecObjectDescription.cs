/*
 * Builds a description tree from a SecObject. The constructor wraps each of the object's channels
 * in a SecChannelDescription and creates a SecObjectDescription for each child object,
 * recursively, so the whole subtree is built at construction. Id and Name read the wrapped object
 * live, but the two lists are filled once, so later additions to the SecObject do not appear.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    /// <summary>
    /// Реализует информацию для объекта в структуре дерева объектов в конфигурационном файле Config.xml.
    /// </summary>
    public class SecObjectDescription : ISecObjectDescription
    {
        readonly SecObject _secObject;

        ///<inheritdoc/>
        public Guid Id
        {
            get { return _secObject.Id; }
        }

        ///<inheritdoc/>
        public string Name { get { return _secObject.Name; } }

        ///<inheritdoc/>
        public List<IChannelDescription> Channels { get; private set; }

        ///<inheritdoc/>
        public List<ISecObjectDescription> ChildObject { get; private set; }

        /// <summary>
        ///  Создание экземпляра SecObjectDescription.
        /// </summary>
        /// <param name="secObject">Инстанция информации объекта.</param>
        public SecObjectDescription(SecObject secObject)
        {
            if (secObject == null)
                throw new ArgumentNullException("secObject");

            _secObject = secObject;
            // Channels are wrapped before children are built, and a null channel entry throws from
            // the SecChannelDescription constructor.
            InitializeChannels(secObject);
            InitializeObjects(secObject);
        }

        void InitializeChannels(SecObject obj)
        {
            Channels = new List<IChannelDescription>();
            foreach (var channel in obj.channels)
            {
                Channels.Add(new SecChannelDescription(channel));
            }
        }

        void InitializeObjects(SecObject obj)
        {
            ChildObject = new List<ISecObjectDescription>();
            foreach (var child in obj.childObjects)
            {
                // The recursion goes as deep as the object tree.
                ChildObject.Add(new SecObjectDescription(child));
            }
        }
    }
}
