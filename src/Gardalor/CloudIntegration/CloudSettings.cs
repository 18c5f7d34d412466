/*
 * Serializable bundle of cloud account credentials, peer-to-peer settings and two connection
 * flags. All members are plain field-backed properties with no checks, and the setters accept
 * null.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.CloudIntegration
{
    [Serializable]
    [GardalorSerializable]
    public class CloudSettings
    {
        private CloudAccountCredentials _cloudAccountCredentials;
        private PeerToPeerSettings _peerToPeerSettings;
        private bool _isConnected;

        /// <summary>
        /// OptionalField lets serialized data that lacks this field still deserialize under .NET
        /// serialization, with the flag left at false.
        /// </summary>
        [OptionalField] private bool _isCloudManuallyDisconnected;

        /// <summary>
        /// A newly constructed instance gets empty nested objects, so both properties start
        /// non-null.
        /// </summary>
        public CloudSettings()
        {
            _peerToPeerSettings = new PeerToPeerSettings();
            _cloudAccountCredentials = new CloudAccountCredentials();
        }

        public CloudAccountCredentials CloudAccountCredentials
        {
            get => _cloudAccountCredentials;
            set => _cloudAccountCredentials = value;
        }

        public PeerToPeerSettings PeerToPeerSettings
        {
            get => _peerToPeerSettings;
            set => _peerToPeerSettings = value;
        }

        public bool IsConnected
        {
            get => _isConnected;
            set => _isConnected = value;
        }

        public bool IsCloudManuallyDisconnected
        {
            get => _isCloudManuallyDisconnected;
            set => _isCloudManuallyDisconnected = value;
        }
    }
}
