/*
 * Immutable, serializable ONVIF server settings: an enabled flag and a password kept as given.
 * With no arguments the server is off and the default password is used.
 */
using System;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class OnvifServerSettings
    {
        private const string DefaultOnvifServerPassword = "onvif";

        private readonly bool _isEnabled;
        private readonly string _plainPassword;

        public OnvifServerSettings(bool serverEnabled = false, string plainPassword = DefaultOnvifServerPassword)
        {
            _isEnabled = serverEnabled;
            _plainPassword = plainPassword;
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        public string PlainPassword
        {
            get { return _plainPassword; }
        }
    }
}
