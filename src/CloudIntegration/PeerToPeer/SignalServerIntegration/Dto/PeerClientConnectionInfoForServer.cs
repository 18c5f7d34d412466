/*
 * Pairs a peer client's connection info with its encryption info in one serializable object sent
 * to the server.
 */
using Gardalor;
using Gardalor.CloudIntegration.DataTransferObjects;
using System;

namespace CloudIntegration.PeerToPeer.SignalServerIntegration.Dto
{
    [Serializable]
    [GardalorSerializable]
    public class PeerClientConnectionInfoForServer
    {
        public PeerClientConnectionInfo ClientConnectionInfo { get; set; }
        public EncryptionInfo EncryptionInfo { get; set; }
    }
}
