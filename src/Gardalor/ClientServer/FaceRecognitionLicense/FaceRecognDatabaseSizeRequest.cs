/*
 * Request type with no fields of its own; it only forwards server addresses, a channel id and
 * authentication data to the single-object request base.
 */
using System;
using Gardalor;
using Gardalor.ClientServer;

namespace Gardalor.ClientServer.FaceRecognitionLicense
{
    [Serializable]
    [GardalorSerializable]
    public class FaceRecognDatabaseSizeRequest : SingleObjectRequest
    {
        public FaceRecognDatabaseSizeRequest(ServerUrls serverUrls,
            Guid channelId,
            AuthInfo authInfo) : base(serverUrls, channelId, authInfo) { }
    }
}
