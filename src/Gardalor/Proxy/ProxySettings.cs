/*
 * Holds proxy connection settings as a serializable value object, with Equals comparing all five
 * fields.
 */
using System;

namespace Gardalor.Proxy
{
    [Serializable]
    [GardalorSerializable]
    public class ProxySettings
    {
        private string _ipAddress;
        private int _port;
        private string _login;
        private string _password;
        private bool _isProxyEnabled;

        public string IpAddress
        {
            get => _ipAddress;
            set => _ipAddress = value;
        }

        public int Port
        {
            get => _port;
            set => _port = value;
        }

        public string Login
        {
            get => _login;
            set => _login = value;
        }

        public string Password
        {
            get => _password;
            set => _password = value;
        }
        public bool IsProxyEnabled
        {
            get => _isProxyEnabled;
            set => _isProxyEnabled = value;
        }

        /// <summary>
        /// Two settings are equal only when the enabled flag, address, port, login and password all
        /// match. Strings compare by value with ==, so two null logins count as equal. Anything
        /// that isn't a ProxySettings, null included, is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var proxy = obj as ProxySettings;
            if (proxy == null)
            {
                return false;
            }
            var isProxyEnabledEquals = IsProxyEnabled == proxy.IsProxyEnabled;
            var ipAddressEquals = IpAddress == proxy.IpAddress;
            var portEquals = Port == proxy.Port;
            var loginEquals = Login == proxy.Login;
            var passwordEquals = Password == proxy.Password;
            return isProxyEnabledEquals && ipAddressEquals && portEquals && loginEquals && passwordEquals;
        }
    }
}
