/*
 * Builds aggregate camera statistics from a common configuration for telemetry. The constructor
 * copies the configured channels into a list once and takes the camera and security object totals
 * from the channel config. It then makes two passes over that list. The first counts the channels
 * that have each feature flag set and builds the archive recording info. The second groups
 * channels by brand and model, counts attached analysts by ID, and tallies video stream formats
 * for each stream type. Every property is set during construction through its private setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class GroupedParametersOfCameras
    {
        public GroupedParametersOfCameras(CommonConfig config)
        {
            // ToList takes the channels once, so both calculation passes enumerate the same items.
            var cameras = config.ChannelsConfig.SecChannels.ToList();

            CamerasCount = config.ChannelsConfig.SecChannelsCount;
            SecurityObjectsCount = config.ChannelsConfig.SecObjectsCount;

            CalculateCamerasParametersStatistics(cameras);
            CalculateStreamFormatBrandsAndAnalystsStatistics(cameras);
        }

        public int CamerasCount { get; private set; }

        public int SecurityObjectsCount { get; private set; }

        /// <summary>
        /// One entry per distinct brand and model pair, with the number of channels that share it;
        /// the model is null when the plugin host has no name for the device type.
        /// </summary>
        public List<CameraModelInfo> CameraModels { get; private set; }

        /// <summary>
        /// One entry per distinct analyst ID, counted once per attachment, so a channel that lists
        /// the same ID twice adds two.
        /// </summary>
        public List<VideoAnalystUsageInfo> Analysts { get; private set; }

        /// <summary>
        /// Each stream format list has one entry per format used by enabled streams of that type,
        /// with its channel count; a type with no enabled streams gives an empty list.
        /// </summary>
        public List<StreamFormatInfo> MainStreamFormats { get; private set; }

        public List<StreamFormatInfo> AlternativeStreamFormats { get; private set; }

        public List<StreamFormatInfo> SecondAlternativeStreamFormats { get; private set; }

        public List<StreamFormatInfo> ThirdAlternativeStreamFormats { get; private set; }

        public int CountOfCamerasWithSoundEnabled { get; private set; }

        public int CountOfCamerasWithSoundRecordingOn { get; private set; }

        public int CountOfCamerasWithSoundTransmitingOn { get; private set; }

        public int CountOfDoorphones { get; private set; }

        public int CountOfCamerasWithArchiveEnabled { get; private set; }

        public int CountOfCamerasWithArchiveOnDevice { get; private set; }

        public int CountOfCamerasWithSyncronizedDeviceArchive { get; private set; }

        public int CountOfCamerasWithPtzOn { get; private set; }

        public int CountOfCamerasDetectorEnabled { get; private set; }

        public int CountOfCamerasWithEmbeddedMotionDetectorEnabled { get; private set; }

        public int CountOfCamerasWithIndexatorEnabled { get; private set; }

        public int CountOfCamerasWithInteractiveSearchEnabled { get; private set; }

        public int CountOfCamerasWithIoProcessing { get; private set; }

        public int CountOfMultichannelCameras { get; private set; }

        public int CountOfVideoRegistrators { get; private set; }

        public int CountOfCamerasWithStartEndMotionEventDetection { get; private set; }

        public int CountOfCamerasWithPerspectiveEnabled { get; private set; }

        public int CountOfCamerasWithNarrowBandwidth { get; private set; }

        public int CountOfCamerasWithMulticast { get; private set; }

        public int CountOfCamerasWithProxyConnection { get; private set; }

        public int CountOfCamerasWithSdVideoCorrectionEnabled { get; private set; }

        public int CountOfCamerasWithSdVideoStabilizationEnabled { get; private set; }

        public int CountOfCamerasWithUseOnlyIFrameEnabled { get; private set; }

        public int CountOfCamerasWithSoundDetectorEnabled { get; private set; }

        public int CountOfCamerasWithAnalystsEnabled { get; private set; }

        public int CountOfCamerasWithAlternativeStreamEnabled { get; private set; }

        public int CountOfCamerasWithDxvaEnabled { get; private set; }

        public ArchiveRecordingInfo ArchiveRecordingInfo { get; private set; }

        /// <summary>
        /// Each count is its own pass over the channel list, and an empty list makes every count
        /// zero.
        /// </summary>
        private void CalculateCamerasParametersStatistics(List<SecChannel> cameras)
        {
            CountOfCamerasWithSoundEnabled = cameras.Count(channel => channel.IsSoundOn);
            CountOfCamerasWithSoundTransmitingOn = cameras.Count(channel => channel.IsTransmitSoundOn);
            CountOfCamerasWithSoundRecordingOn = cameras.Count(channel => channel.IsSoundRecOn);
            CountOfDoorphones = cameras.Count(channel => channel.IsDoorphone);
            CountOfCamerasWithArchiveEnabled = cameras.Count(channel => channel.ArchiveEnabled);
            CountOfCamerasWithArchiveOnDevice = cameras.Count(channel => channel.IsUseDeviceArchive);
            CountOfCamerasWithSyncronizedDeviceArchive = cameras.Count(channel => channel.DeviceArchiveSynchronization);
            CountOfCamerasWithPtzOn = cameras.Count(channel => channel.IsPTZ);
            CountOfCamerasDetectorEnabled = cameras.Count(channel => channel.IsMotionDetectorEnabled);
            CountOfCamerasWithEmbeddedMotionDetectorEnabled = cameras.Count(channel => channel.IsCamMDEnabled);
            CountOfCamerasWithIndexatorEnabled = cameras.Count(channel => channel.IsIndexatorEnabled);
            CountOfCamerasWithInteractiveSearchEnabled = cameras.Count(channel => channel.IsInteractiveSearchEnabled);
            CountOfCamerasWithIoProcessing = cameras.Count(channel => channel.IsIOProcessingOn);
            CountOfMultichannelCameras = cameras.Count(channel => channel.IsMultiChannelServer);
            CountOfVideoRegistrators = cameras.Count(channel => channel.IsOnlyRegistratorChannel);
            CountOfCamerasWithStartEndMotionEventDetection = cameras.Count(channel => channel.MotionStartEndEventEnabled);
            CountOfCamerasWithPerspectiveEnabled = cameras.Count(channel => channel.PerspectiveEnable);
            CountOfCamerasWithNarrowBandwidth = cameras.Count(channel => channel.IsNarrow);
            CountOfCamerasWithMulticast = cameras.Count(channel => channel.MulticastEnabled);
            CountOfCamerasWithProxyConnection = cameras.Count(channel => channel.IsProxyEnabled);
            CountOfCamerasWithSdVideoCorrectionEnabled = cameras.Count(channel => channel.SDVideoCorrectionEnabled);
            CountOfCamerasWithSdVideoStabilizationEnabled = cameras.Count(channel => channel.SDVideoStabilizationEnabled);
            CountOfCamerasWithUseOnlyIFrameEnabled = cameras.Count(channel => channel.UseOnlyIFrame);
            CountOfCamerasWithSoundDetectorEnabled = cameras.Count(channel => channel.SoundDetectorEnable);
            CountOfCamerasWithAnalystsEnabled = cameras.Count(channel => channel.UseAnalysts);
            CountOfCamerasWithAlternativeStreamEnabled = cameras.Count(channel => channel.UseAlternativeStreams);

            // ArchiveRecordingInfo gets the same channel list and derives its figures from it.
            ArchiveRecordingInfo = new ArchiveRecordingInfo(cameras);
            // The explicit comparison with true counts only channels whose value is true; if the
            // property is nullable, null is not counted.
            CountOfCamerasWithDxvaEnabled = cameras.Count(channel => channel.IsUseDXVA == true);
        }

        private void CalculateStreamFormatBrandsAndAnalystsStatistics(List<SecChannel> cameras)
        {
            // All four stream types are preset with empty maps, so the lookups and final
            // projections below always find these keys; a stream setting keyed by any other
            // StreamTypes value would throw KeyNotFoundException at the indexer.
            var streamFormatUsers = new Dictionary<StreamTypes, Dictionary<VideoStreamFormats, int>>
            {
                { StreamTypes.Main, new Dictionary<VideoStreamFormats, int>() },
                { StreamTypes.Alternative, new Dictionary<VideoStreamFormats, int>() },
                { StreamTypes.SecondAlternative, new Dictionary<VideoStreamFormats, int>() },
                { StreamTypes.ThirdAlternative, new Dictionary<VideoStreamFormats, int>() }
            };
            // Maps each analyst ID to the number of times it is attached, across all channels.
            var analysts = new Dictionary<Guid, int>();

            CameraModels = new List<CameraModelInfo>();
            foreach (var camera in cameras)
            {
                var brand = GetCameraBrand(camera);
                var model = GetCameraModel(camera);
                // Linear search over the models found so far; a match needs both brand and model
                // to be equal, and string equality treats two nulls as equal.
                var cameraModelInfo = CameraModels.FirstOrDefault(x => x.Model == model && x.Brand == brand);
                if (cameraModelInfo == null)
                {
                    // The first channel with a given pair starts its count at 1, and later matches
                    // increment the stored entry; three channels of one model give one entry with
                    // count 3.
                    var newCameraModelInfo = new CameraModelInfo(brand, model, 1);
                    CameraModels.Add(newCameraModelInfo);
                }
                else
                {
                    cameraModelInfo.CamerasCountWithThisModel++;
                }

                foreach (var analyst in camera.AttachedAnalysts)
                {
                    // A missing ID is first added at 0, so the increment below always has an entry
                    // to update.
                    if (!analysts.ContainsKey(analyst))
                    {
                        analysts.Add(analyst, 0);
                    }

                    analysts[analyst]++;
                }

                // Only enabled stream types are tallied, so a disabled alternative stream adds
                // nothing to its format list.
                foreach (var streamType in camera.StreamsSettings.Where(x => x.Value.IsEnabled).Select(x => x.Key))
                {
                    // A channel whose main and alternative streams are both enabled with the same
                    // format adds one count to each of the two maps.
                    var streamFormat = camera.StreamsSettings[streamType].Parameters.StreamFormat;
                    if (!streamFormatUsers[streamType].ContainsKey(streamFormat))
                    {
                        streamFormatUsers[streamType].Add(streamFormat, 0);
                    }

                    streamFormatUsers[streamType][streamFormat]++;
                }
            }

            // Each map becomes a list of key and count records; zero counts cannot appear, because
            // a key is added only right before it is incremented.
            Analysts = analysts.Select(pair => new VideoAnalystUsageInfo(pair.Key, pair.Value)).ToList();
            MainStreamFormats = streamFormatUsers[StreamTypes.Main]
                .Select(pair => new StreamFormatInfo(pair.Key, pair.Value)).ToList();
            AlternativeStreamFormats = streamFormatUsers[StreamTypes.Alternative]
                .Select(pair => new StreamFormatInfo(pair.Key, pair.Value)).ToList();
            SecondAlternativeStreamFormats = streamFormatUsers[StreamTypes.SecondAlternative]
                .Select(pair => new StreamFormatInfo(pair.Key, pair.Value)).ToList();
            ThirdAlternativeStreamFormats = streamFormatUsers[StreamTypes.ThirdAlternative]
                .Select(pair => new StreamFormatInfo(pair.Key, pair.Value)).ToList();
        }

        private string GetCameraBrand(SecChannel camera)
        {
            // Returns the first brand, in enumeration order, whose device type collection contains
            // the channel's DevTypeId, so a type listed under several brands resolves to whichever
            // comes first.
            return ApplicationHost.PluginHost.DeviceTypesByBrand
                .FirstOrDefault(
                    vendorAndModels => vendorAndModels.Value.Contains(camera.DevTypeId))
                .Key;
        }

        private string GetCameraModel(SecChannel camera)
        {
            // The TryGetValue result is ignored, so an unknown device type ID leaves the model at
            // its default of null, which groups with other unknown models of the same brand.
            ApplicationHost.PluginHost.DeviceModelNames.TryGetValue(camera.DevTypeId, out var model);
            return model;
        }
    }
}
