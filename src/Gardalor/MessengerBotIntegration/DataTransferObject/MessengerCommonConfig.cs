/*
 * Configuration snapshot for the messenger bot: servers, server version, product type, brand name,
 * channels, users and user groups.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config.XmlSerialization;
using Newtonsoft.Json;

namespace Gardalor.MessengerBotIntegration.DataTransferObject
{
    [Serializable]
    [GardalorSerializable]
    public class MessengerCommonConfig
    {
        public IEnumerable<XmlServerInfo> Servers { get; set; }

        public string ServerVersion { get; set; }

        public string ProductType { get; set; }

        /// <summary>
        /// A null BrandName is left out of the JSON instead of being written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string BrandName { get; set; }

        public IEnumerable<XmlChannelInfo> Channels { get; set; }

        public IEnumerable<UserInfo> Users { get; set; }

        public IEnumerable<UserGroupInfo> UserGroups { get; set; }
    }
}
