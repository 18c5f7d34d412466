/*
 * Serializable peer-to-peer options: a numeric system id, an on/off flag and the User for peer
 * connections. There is no validation. A new instance has SystemId 0, the flag false and
 * PeerToPeerUser null until assigned.
 */
using System;
using Gardalor.Config;

namespace Gardalor.CloudIntegration
{
    [Serializable]
    [GardalorSerializable]
    public class PeerToPeerSettings
    {
        private int _systemId;
        private bool _isPeerToPeerEnabled;
        private User _peerToPeerUser;

        public int SystemId
        {
            get => _systemId;
            set => _systemId = value;
        }

        public bool IsPeerToPeerEnabled
        {
            get => _isPeerToPeerEnabled;
            set => _isPeerToPeerEnabled = value;
        }

        public User PeerToPeerUser
        {
            get => _peerToPeerUser;
            set => _peerToPeerUser = value;
        }
    }
}
