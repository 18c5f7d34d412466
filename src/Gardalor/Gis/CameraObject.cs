/*
 * Serializable camera placement tied to a channel by id, with an azimuth that starts at 90.
 */
using System;

namespace Gardalor.Gis
{
    [Serializable]
    [GardalorSerializable]
    public sealed class CameraObject : BaseObject
    {
        private Guid _channelId;
        private int _azimuth;

        public Guid ChannelId
        {
            get => _channelId;
            set => _channelId = value;
        }

        public int Azimuth
        {
            get { return _azimuth; }
            set { _azimuth = value; }
        }

        public CameraObject()
        {
            Azimuth = 90;
        }

        /// <summary>
        /// Casts the argument rather than this, so passing any other BaseObject type throws
        /// InvalidCastException.
        /// </summary>
        public override ObjectModel2 CreateObjectModel(BaseObject baseObject)
        {
            return new CameraModel((CameraObject) baseObject);
        }
    }
}
