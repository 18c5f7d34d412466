/*
 * Stores a login and a password, keeping the password only in the form returned by
 * RijndaelCipher.Encrypt and passing it back through RijndaelCipher.Decrypt on each read.
 */
using System;

namespace Gardalor.Config.Services
{
    [Serializable]
    [GardalorSerializable]
    public class BasicAuthorizationCredentials
    {
        private string _passwordHash;
        private string _login;

        public string Login
        {
            get { return _login; }
            set { _login = value; }
        }

        public string Password
        {
            get
            {
                // A null or empty stored value yields an empty string without calling Decrypt.
                if (string.IsNullOrEmpty(_passwordHash))
                {
                    return string.Empty;
                }
                return RijndaelCipher.Decrypt(_passwordHash);
            }
            set { _passwordHash = RijndaelCipher.Encrypt(value); }
        }

        public static BasicAuthorizationCredentials EmptyCredentials
        {
            // Each access builds a new instance, so callers never share or alter one common
            // object.
            get { return new BasicAuthorizationCredentials { Login = string.Empty, Password = string.Empty }; }
        }
    }
}
