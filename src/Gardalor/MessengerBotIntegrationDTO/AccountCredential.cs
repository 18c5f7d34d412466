/*
 * Serializable pair of a user name and a password hash. Two instances are equal when both strings
 * match by ordinal value, and comparing with null gives false.
 */
using System;

namespace Gardalor.MessengerBotIntegrationDTO
{
    [Serializable]
    [GardalorSerializable]
    public class AccountCredential : IEquatable<AccountCredential>
    {
        public string UserName
        {
            get;
            set;
        }   

        public string PasswordHash
        {
            get;
            set;
        }

        public bool Equals(AccountCredential other)
        {
            if (other == null) { return false; }

            return (this.UserName == other.UserName && this.PasswordHash == other.PasswordHash);
        }
    }
}
