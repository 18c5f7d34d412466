/*
 * Serializable settings for a bot service integration: a company account, a system token, proxy
 * settings and a disabled flag. The parameterless constructor gives a disabled instance with empty
 * values. A deserialization hook restores the proxy settings when a stream lacks them.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Proxy;

namespace Gardalor.MessengerBotIntegrationDTO
{
    [Serializable]
    [GardalorSerializable]
    public class BotServiceSettings : IEquatable<BotServiceSettings>
    {
        private bool _isBotServiceIntegrationDisabled;
        
        public readonly AccountCredential CompanyAccount;

        public readonly Guid SystemToken;

        public BotServiceSettings()
        : this(new AccountCredential(), Guid.Empty, new ProxySettings())
        {
            // This runs after the chained constructor has set the flag to false, so the
            // parameterless form ends up disabled.
            IsBotServiceIntegrationDisabled = true;
        }

        /// <summary>
        /// Marked optional so that streams written without this field still deserialize. Formatter
        /// deserialization does not run the field initializer, which is why the hook below fills
        /// the field in.
        /// </summary>
        [OptionalField]
        private ProxySettings _proxySettings = new ProxySettings();

        public BotServiceSettings(AccountCredential account, Guid systemToken, ProxySettings proxySettings)
        {
            CompanyAccount = account;
            SystemToken = systemToken;
            IsBotServiceIntegrationDisabled = false;
            ProxySettings = proxySettings;
        }

        public bool IsBotServiceIntegrationDisabled
        {
            get
            {
                return _isBotServiceIntegrationDisabled;
            }
            set
            {
                _isBotServiceIntegrationDisabled = value;
            }
        }
        
        public ProxySettings ProxySettings
        {
            get
            {
                return _proxySettings;
            }
            set
            {
                _proxySettings = value;
            }
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            if (_proxySettings == null)
            {
                _proxySettings = new ProxySettings();
            }
        }

        /// <summary>
        /// Equality looks only at SystemToken and CompanyAccount, so the disabled flag and the
        /// proxy settings are ignored. Two null accounts count as equal.
        /// </summary>
        public bool Equals(BotServiceSettings other)
        {
            if (other == null) { return false; }

            if (this.SystemToken != other.SystemToken) { return false; }

            if (this.CompanyAccount == null)
                return other.CompanyAccount == null;

            return this.CompanyAccount.Equals(other.CompanyAccount);
        }
    }
}
