/*
 * Immutable status for one stream: whether it is enabled, its video rate in Mbps, and error and
 * subscriber flags for video and sound. All values are set once in the constructor. Only IsEnabled
 * and VideoMbps are written by Json.NET, and they are written even when false or 0. The four error
 * and subscriber flags are left out of JSON output.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using DefaultValueHandling = Newtonsoft.Json.DefaultValueHandling;

// ReSharper disable CheckNamespace
namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class StreamStatus
    {
        [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
        public StreamStatus(
            bool isEnabled,
            double videoMbps,
            bool isErrorOnVideo,
            bool isVideoHasAnySubscribers,
            bool isErrorOnSound,
            bool isSoundHasAnySubscribers)
        {
            IsEnabled = isEnabled;
            VideoMbps = videoMbps;
            IsErrorOnVideo = isErrorOnVideo;
            IsVideoHasAnySubscribers = isVideoHasAnySubscribers;
            IsErrorOnSound = isErrorOnSound;
            IsSoundHasAnySubscribers = isSoundHasAnySubscribers;
        }

        /// <summary>
        /// DefaultValueHandling.Include keeps false and 0.0 in the JSON, so a disabled or idle
        /// stream still shows both fields instead of dropping them.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsEnabled { get; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public double VideoMbps { get; }

        [JsonIgnore]
        public bool IsErrorOnVideo { get; }

        [JsonIgnore]
        public bool IsErrorOnSound { get; }

        [JsonIgnore]
        public bool IsVideoHasAnySubscribers { get; }

        [JsonIgnore]
        public bool IsSoundHasAnySubscribers { get; }
    }
}
