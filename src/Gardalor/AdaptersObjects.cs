/*
 * Defines serializable records that carry network adapter data: NetworkAdapterInfo holds one
 * adapter's state, NetworkAdaptersGetPacket bundles a list of them, and NetworkAdaptersSetPacket
 * pairs one adapter with a user name and password. Each packet type turns itself into a byte array
 * through BinarySerializer and is rebuilt with a static Deserialize. Both report failure by
 * logging the exception and returning null rather than throwing. Every field carries
 * OptionalField, so a stream written without a field still loads, and that field keeps its
 * default: null for the strings, arrays and nullable flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using CommonTools;

namespace Gardalor
{
    ///<summary>
    ///Класс для хранения данных о сетевом адаптере
    ///Все поля - опциональные для обратной совместимости
    ///</summary>
    [GardalorSerializable]
    [Serializable]
    public class NetworkAdapterInfo
    {
        #region Private members

        [OptionalField]
        private string description;
        [OptionalField]
        private string serviceName;
        /// <summary>
        /// Nullable, so an adapter whose disabled state was not reported stays null, which is
        /// distinct from false; isDhcpEnabled below follows the same rule.
        /// </summary>
        [OptionalField]
        private bool? isDisabled;
        [OptionalField]
        private bool? isDhcpEnabled;
        [OptionalField]
        private string macAddress;
        /// <summary>
        /// The plain arrays hold the values in effect, while the conf-prefixed arrays further down
        /// hold a separate configured set; nothing here ties the two sets together or requires
        /// matching lengths.
        /// </summary>
        [OptionalField]
        private string[] ipAddresses;
        [OptionalField]
        private string[] ipSubnets;
        [OptionalField]
        private string[] defaultIpGateways;
        [OptionalField]
        private string[] dnsServers;
        [OptionalField]
        private string[] confIpAddresses;
        [OptionalField]
        private string[] confIpSubnets;
        [OptionalField]
        private string[] confDefaultIpGateways;
        [OptionalField]
        private string[] confDnsServers;
        #endregion

        #region Public properties

        public string Description { get { return description; } set { description = value; } }
        public string ServiceName { get { return serviceName; } set { serviceName = value; } }
        public bool? IsDisabled { get { return isDisabled; } set { isDisabled = value; } }
        public bool? IsDhcpEnabled { get { return isDhcpEnabled; } set { isDhcpEnabled = value; } }
        public string MacAddress { get { return macAddress; } set { macAddress = value; } }
        /// <summary>
        /// Arrays are returned and accepted by reference, so changing an element of the returned
        /// array changes this object's data.
        /// </summary>
        public string[] IpAddresses { get { return ipAddresses; } set { ipAddresses = value; } }
        public string[] IpSubnets { get { return ipSubnets; } set { ipSubnets = value; } }
        public string[] DefaultIpGateways { get { return defaultIpGateways; } set { defaultIpGateways = value; } }
        public string[] DnsServers { get { return dnsServers; } set { dnsServers = value; } }
        public string[] ConfIpAddresses { get { return confIpAddresses; } set { confIpAddresses = value; } }
        public string[] ConfIpSubnets { get { return confIpSubnets; } set { confIpSubnets = value; } }
        public string[] ConfDefaultIpGateways { get { return confDefaultIpGateways; } set { confDefaultIpGateways = value; } }
        public string[] ConfDnsServers { get { return confDnsServers; } set { confDnsServers = value; } }

        #endregion
    }

    ///<summary>
    ///Класс для хранения данных о сетевых адаптерах. Используется при пакетной обработке
    ///Все поля - опциональные для обратной совместимости
    ///</summary>
    [GardalorSerializable]
    [Serializable]
    public class NetworkAdaptersGetPacket
    {
        /// <summary>
        /// Null rather than empty when there is nothing to send, because the constructor maps both
        /// a null list and an empty list to null; readers must null-check before iterating.
        /// </summary>
        [OptionalField]
        public List<NetworkAdapterInfo> Adapters;

        public NetworkAdaptersGetPacket(List<NetworkAdapterInfo> adapters)
        {
            // Example: passing new List<NetworkAdapterInfo>() leaves Adapters null. A list with
            // two adapters is stored as that same list object, so later edits by the caller show
            // through until the packet is serialized.
            if (adapters == null || adapters.Count < 1)
                Adapters = null;
            else
                Adapters = adapters;
        }

        /// <summary>
        /// Writes the whole packet into a memory buffer and returns a copy of its bytes. Any
        /// exception from the serializer is logged with an empty message and becomes a null result,
        /// so the return value alone does not reveal the cause.
        /// </summary>
        public byte[] Serialize()
        {
            try
            {
                using (var writeStream = new MemoryStream())
                {
                    BinarySerializer.SerializeToStream(writeStream, this);
                    return writeStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
            }
            return null;
        }

        /// <summary>
        /// Inverse of Serialize. A null array makes the MemoryStream constructor throw, and that is
        /// caught the same way as a corrupt stream: the error is logged and null is returned.
        /// </summary>
        public static NetworkAdaptersGetPacket Deserialize(byte[] bytes)
        {
            try
            {
                using (var readStream = new MemoryStream(bytes))
                {
                    return BinarySerializer.DeserializeFromStream<NetworkAdaptersGetPacket>(readStream);
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
            }
            return null;
        }
    }

    ///<summary>
    ///Класс для установки настроек сетевого адаптера
    ///Содержит дополнительные поля для авторизации
    ///Все поля - опциональные для обратной совместимости
    ///</summary>
    [GardalorSerializable]
    [Serializable]
    public class NetworkAdaptersSetPacket
    {
        /// <summary>
        /// The user name and password travel inside the same packet as the adapter settings and are
        /// stored exactly as passed, including null.
        /// </summary>
        [OptionalField]
        public string uname;
        [OptionalField]
        public string upwd;
        [OptionalField]
        public NetworkAdapterInfo AdapterInfo;

        /// <summary>
        /// The adapter argument is stored as given, so a null adapter yields a packet whose
        /// AdapterInfo is null; unlike the get packet, there is no empty-collection case to
        /// normalize.
        /// </summary>
        public NetworkAdaptersSetPacket(NetworkAdapterInfo adapterInfo, string uname, string upwd)
        {
            this.uname = uname;
            this.upwd = upwd;

            if (adapterInfo == null)
                AdapterInfo = null;
            else
                AdapterInfo = adapterInfo;
        }

        /// <summary>
        /// Same buffer-and-log pattern as the get packet: a null return means serialization failed
        /// and the error has already been logged.
        /// </summary>
        public byte[] Serialize()
        {
            try
            {
                using (var writeStream = new MemoryStream())
                {
                    BinarySerializer.SerializeToStream(writeStream, this);
                    return writeStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
            }
            return null;
        }

        /// <summary>
        /// Returns null for null, truncated or mismatched input after logging, so callers must
        /// check before reading AdapterInfo or the credentials.
        /// </summary>
        public static NetworkAdaptersSetPacket Deserialize(byte[] bytes)
        {
            try
            {
                using (var readStream = new MemoryStream(bytes))
                {
                    return BinarySerializer.DeserializeFromStream<NetworkAdaptersSetPacket>(readStream);
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "");
            }
            return null;
        }
    }
}
