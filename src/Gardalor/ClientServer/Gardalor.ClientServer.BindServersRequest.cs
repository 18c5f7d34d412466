/*
 * Serializable command request that carries server URLs and the current storage URL; OptionalField
 * lets data serialized without that field still deserialize.
 */
namespace Gardalor.ClientServer {
    using Gardalor;
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class BindServersRequest : CommandRequest {
        [OptionalField]
        public string CurrentStorageUrl;

        public BindServersRequest(ServerUrls serverUrls, string currentStorageUrl)
                : base(serverUrls, Guid.Empty, AuthInfo.CreateFromStrings("", "")) {
            this.CurrentStorageUrl = currentStorageUrl;
        }
    }
}
