/*
 * Serializable debug settings for Active Directory access: host, domain distinguished name, port,
 * and how long failures with wrong credentials are remembered. The constructor sets empty strings,
 * port 0 and 10 minutes.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor
{
    [GardalorSerializable]
    [Serializable]
    public class DebugActiveDirectoryParams
    {
        public string Host { get { return _host; } set { _host = value; } }
        public string DomainDistinguishedName { get { return _domainDistinguishedName; } set { _domainDistinguishedName = value; } }
        public int Port { get { return _port; } set { _port = value; } }
        /// <summary>
        /// AuthenticationCache reads this once and converts the minutes to milliseconds for its
        /// wrong-credential expiry base.
        /// </summary>
        public int MinutesToStoreFailedAuthWithWrongCredentials { get { return _minutesToStoreFailedAuthWithWrongCredentials; } set { _minutesToStoreFailedAuthWithWrongCredentials = value; } }

        public DebugActiveDirectoryParams()
        {
            _host = string.Empty;
            _domainDistinguishedName = string.Empty;
            _port = 0;

            _minutesToStoreFailedAuthWithWrongCredentials = 10;
        }

        /// <summary>
        /// Every field is marked OptionalField, so serialized data lacking any of them can still be
        /// deserialized.
        /// </summary>
        [OptionalField]
        string _host;
        [OptionalField]
        string _domainDistinguishedName;
        [OptionalField]
        int _port;
        [OptionalField]
        int _minutesToStoreFailedAuthWithWrongCredentials;
    }
}
