/*
 * Holds a user email and a password. The password is kept only in its RijndaelCipher-encrypted
 * form: the setter encrypts, and each read of the getter decrypts again.
 */
using System;

namespace Gardalor.CloudIntegration
{
    [Serializable]
    [GardalorSerializable]
    public class CloudAccountCredentials
    {
        private string _passwordHash;
        private string _userEmail;

        public string UserEmail
        {
            get => _userEmail;
            set => _userEmail = value;
        }

        public string Password 
        {
            // A null or empty stored value returns string.Empty without calling Decrypt, so a
            // fresh instance reads as an empty password.
            get => string.IsNullOrEmpty(_passwordHash) ? string.Empty : RijndaelCipher.Decrypt(_passwordHash);
            set => _passwordHash = RijndaelCipher.Encrypt(value);
        }

        /// <summary>
        /// Each access builds a new instance, so changes a caller makes to it reach no other
        /// caller.
        /// </summary>
        public static CloudAccountCredentials EmptyCredentials => new CloudAccountCredentials { UserEmail = string.Empty, Password = string.Empty };
    }
}
