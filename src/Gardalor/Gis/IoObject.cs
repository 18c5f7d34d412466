/*
 * Serializable placed object tied to a channel by id and identified there by an IoType and an
 * IoNumber; its Name stays null until it is set.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class IoObject : BaseObject
    {
        private Guid _channelId;
        private IoType _ioType;
        private int _ioNumber;
        private string _name;

        public Guid ChannelId
        {
            get => _channelId;
            set => _channelId = value;
        }

        public IoType IoType
        {
            get => _ioType;
            set => _ioType = value;
        }

        public int IoNumber
        {
            get { return _ioNumber; }
            set { _ioNumber = value; }
        }
        
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        /// <summary>
        /// Casts the argument to IoObject and wraps it in an IoModel, so any other BaseObject type
        /// throws InvalidCastException.
        /// </summary>
        public override ObjectModel2 CreateObjectModel(BaseObject baseObject)
        {
            return new IoModel((IoObject) baseObject);
        }
    }
}
