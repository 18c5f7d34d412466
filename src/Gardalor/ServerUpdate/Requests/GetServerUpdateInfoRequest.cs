/*
 * Builds a single-object request to the given server URLs with Guid.Empty as its identifier, and
 * stores the product type name read from ProductContext when the request is constructed.
 */
using System;
using Gardalor.ClientServer;

namespace Gardalor.ServerUpdate.Requests
{
    [Serializable]
    [GardalorSerializable]
    public class GetServerUpdateInfoRequest : SingleObjectRequest
    {
        public string ProductTypeName { get; }

        public GetServerUpdateInfoRequest(ServerUrls serverUrls, AuthInfo authInfo)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            ProductTypeName = ProductContext.ProductTypeInfo.Name;
        }
    }
}
