using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;

namespace Gardalor.Config
{
    /// <summary>
    /// Объект охраны: a node of the configuration's object tree, holding its channels and its
    /// child objects. ChannelsConfig walks the tree from its root object.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SecObject : ISecObjectDescription
    {
        private Guid _id = Guid.NewGuid();
        private string _name;

        public List<SecChannel> channels = new List<SecChannel>();
        public List<SecObject> childObjects = new List<SecObject>();

        public Guid Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public List<SecObject> ChildObject
        {
            get { return childObjects; }
        }

        /// <summary>
        /// The channels of this object and of all objects under it.
        /// </summary>
        public int ChannelsCount
        {
            get { return channels.Count + childObjects.Sum(child => child.ChannelsCount); }
        }
    }
}
