/*
 * A User subtype whose auth info carries its Name and stored PassHash, tagged with UserType.Cloud.
 */
using System;
using Gardalor.Config;

namespace Gardalor.CloudIntegration
{
    [Serializable]
    [GardalorSerializable]
    public class CloudUser : User
    {
        public override AuthInfo GetAuthInfo()
        {
            return new AuthInfo
            {
                UserName = Name,
                Password = PassHash,
                UserType = UserType.Cloud
            };
        }
    }
}
