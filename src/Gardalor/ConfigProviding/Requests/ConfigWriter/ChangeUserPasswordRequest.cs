/*
 * Serializable command carrying a new password and the previous credentials, alongside the base
 * request's own AuthInfo.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.ClientServer;

namespace Gardalor.ConfigProviding.Requests.ConfigWriter
{
    [Serializable]
    [GardalorSerializable]
    public class ChangeUserPasswordRequest : CommandRequest
    {
        [OptionalField]
        public string NewPassword;

        /// <summary>
        /// These credentials are kept separate from the authInfo passed to the base constructor;
        /// both travel in the request.
        /// </summary>
        [OptionalField]
        public AuthInfo OldAuthInfo;

        public ChangeUserPasswordRequest(ServerUrls serverUrls, AuthInfo authInfo, AuthInfo oldAuthInfo, string newPassword)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            NewPassword = newPassword;
            OldAuthInfo = oldAuthInfo;
        }
    }
}
