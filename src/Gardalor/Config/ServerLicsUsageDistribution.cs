/*
 * Builds, for one server, a table that maps every counted license element to the ids of the
 * enabled channels that use it, and turns that table into license usage totals. The constructor
 * fills the table once from the config. Ordinary channels feed the channel count and the
 * per-feature lists. Reserved channels feed only the reserved list. Video analytics channels feed
 * only the face detection, interactive search and analyst lists. RemoveChannel and the indexer
 * work on the same table, so ids removed before GetUsedLicParams runs are left out of its totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrirarelLics;

namespace Gardalor.Config {
    public class ServerLicsUsageDistribution {
        /// <summary>
        /// Holds one list per CountedLicElements value. An id goes into a list once for each time a
        /// channel is added to that element, so a list's count is the usage figure for that
        /// element.
        /// </summary>
        private readonly Dictionary<CountedLicElements, List<Guid>> _distribution;

        public ServerLicsUsageDistribution(CommonConfig config, Guid serverId) {
            // When the video server provider is available, the build holds its SyncRoot. Otherwise
            // it locks a new object that no other code can reach, so the build does not wait on
            // anything.
            lock (VideoServerFacade.IsProviderAvailable ? VideoServerFacade.SyncRoot : new object()) {
                _distribution = new Dictionary<CountedLicElements, List<Guid>>();
                // Every enum value gets an empty list before any channel is added. The Add calls
                // below and every lookup in GetUsedLicParams can then index directly without
                // checking for a missing key.
                foreach (CountedLicElements e in Enum.GetValues(typeof(CountedLicElements)))
                    _distribution[e] = new List<Guid>();

                // Disabled channels are filtered out here and in the two loops below, so they
                // never count toward any element.
                foreach (var chDef in config.GetServerChannels(serverId).Where(chDef => !chDef.IsDisabled))
                    AddChannelToDistribution(_distribution, chDef);

                foreach (var reservedChannel in config.GetServerReservedChannels(serverId).Where(chDef => !chDef.IsDisabled))
                    AddReservedChannelToDistribution(_distribution, reservedChannel);

                foreach (var chDef in config.GetServerVideoAnalyticsChannels(serverId).Where(chDef => !chDef.IsDisabled))
                    AddVideoAnalyticsCameraPluginsToDistribution(_distribution, chDef);
            }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy. Adding to or removing from it changes the
        /// counts that GetUsedLicParams reports later.
        /// </summary>
        public List<Guid> this[CountedLicElements element] => _distribution[element];

        /// <summary>
        /// Removes the id from every element's list in one pass.
        /// </summary>
        public void RemoveChannel(Guid chId) {
            foreach (var licElement in _distribution.Keys) {
                // List.Remove drops only the first match. If an id was added twice to one list,
                // one entry remains after this call.
                if (_distribution[licElement].Contains(chId))
                    _distribution[licElement].Remove(chId);
            }
        }

        /// <summary>
        /// Each ordinary channel always counts toward Channels, then toward each feature it has
        /// enabled. It counts toward NonRegistratorChannels only when IsRegistratorChannel is
        /// false.
        /// </summary>
        private static void AddChannelToDistribution(Dictionary<CountedLicElements, List<Guid>> distribution, SecChannel chDef) {
            distribution[CountedLicElements.Channels].Add(chDef.Id);

            AddCameraPluginsToDistribution(distribution, chDef);

            if (!IsRegistratorChannel(chDef))
                distribution[CountedLicElements.NonRegistratorChannels].Add(chDef.Id);
        }

        private static void AddCameraPluginsToDistribution(Dictionary<CountedLicElements, List<Guid>> distribution, SecChannel chDef) {
            // Sound counts if either receiving or transmitting sound is on.
            if (chDef.IsSoundOn || chDef.IsTransmitSoundOn)
                distribution[CountedLicElements.Sound].Add(chDef.Id);

            if (chDef.IsPTZ)
                distribution[CountedLicElements.Ptz].Add(chDef.Id);

            if (chDef.IsFaceDetectorEnabled)
                distribution[CountedLicElements.FaceDetection].Add(chDef.Id);

            if (chDef.IsInteractiveSearchEnabled)
                distribution[CountedLicElements.InteractiveSearch].Add(chDef.Id);

            // LoudSound needs both the sound detector and sound itself. A detector that is enabled
            // while sound is off does not count.
            if (chDef.SoundDetectorEnable && chDef.IsSoundOn)
                distribution[CountedLicElements.LoudSound].Add(chDef.Id);

            // Analyst elements are filled before the built-in analyst and event processor checks,
            // but the order does not affect the result, because each check adds to a different
            // list.
            FillAnalystDistribution(distribution, chDef);

            // Проверяем, есть ли стороние видеоаналитики(включены ли они)
            if (CameraSettingsReader.LoadCameraBuiltInAnalystSettings(chDef).CameraBuiltInAnalystsSettings.Any(x => x.IsAnalystEnabled)) {
                distribution[CountedLicElements.CameraBuiltInAnalyst].Add(chDef.Id);
            }

            // The channel counts toward PosTerminal only when the event processor with this fixed
            // id is attached.
            if (chDef.IsEventProcessorAttached("87054AD1-6EC0-4CD0-8DBC-FDF8D9D29B8C"))
                distribution[CountedLicElements.PosTerminal].Add(chDef.Id);
        }

        /// <summary>
        /// Video analytics channels skip Channels, Sound, Ptz and the other device checks, so they
        /// add nothing to camera or registrator totals.
        /// </summary>
        private static void AddVideoAnalyticsCameraPluginsToDistribution(Dictionary<CountedLicElements, List<Guid>> distribution, SecChannel chDef) {
            if (chDef.IsFaceDetectorEnabled) {
                distribution[CountedLicElements.FaceDetection].Add(chDef.Id);
            }

            if (chDef.IsInteractiveSearchEnabled) {
                distribution[CountedLicElements.InteractiveSearch].Add(chDef.Id);
            }

            FillAnalystDistribution(distribution, chDef);
        }

        /// <summary>
        /// A reserved channel adds only its id to ReservedChannels and none of its features are
        /// counted.
        /// </summary>
        private static void AddReservedChannelToDistribution(Dictionary<CountedLicElements, List<Guid>> distribution, SecChannel reservedChannel)
        {
            distribution[CountedLicElements.ReservedChannels].Add(reservedChannel.Id);
        }

        /// <summary>
        /// Returns true only when every condition holds. The channel is marked only-registrator,
        /// archive and motion detection are off, it has no attached analysts, its device type is
        /// registered, and that type's capabilities have both tested bits set.
        /// </summary>
        private static bool IsRegistratorChannel(SecChannel chDef) {
            if (!chDef.IsOnlyRegistratorChannel || chDef.ArchiveEnabled ||
                chDef.IsMotionDetectorEnabled || (chDef.AttachedAnalysts != null && chDef.AttachedAnalysts.Count > 0)) {
                return false;
            }

            // An unknown device type makes the channel count as non-registrator instead of failing
            // the lookup on the next line.
            if (!ApplicationHost.PluginHost.DevTypes.ContainsKey(chDef.DevTypeId))
                return false;

            var dtInfo = ApplicationHost.PluginHost.DevTypes[chDef.DevTypeId];

            const long flag1 = 64;

            const long flag2 = 16;

            // Both bits must be set. For example, Capabilities 80 gives 80 & 64 = 64 and 80 & 16 =
            // 16, so the result is true. Capabilities 64 gives 64 & 16 = 0, so the result is
            // false.
            var hasRestrictedCapabilities = ((long)dtInfo.Capabilities & flag1) != 0;
            var hasStandaloneCapabilities = ((long)dtInfo.Capabilities & flag2) != 0;

            return hasRestrictedCapabilities && hasStandaloneCapabilities;
        }

        /// <summary>
        /// A null analyst list adds nothing.
        /// </summary>
        private static void FillAnalystDistribution(Dictionary<CountedLicElements, List<Guid>> distribution, SecChannel chDef) {
            if (chDef.AttachedAnalysts == null)
                return;

            // Distinct stops an analyst id that appears twice on one channel from adding that
            // channel twice to the same element.
            var analysts = chDef.AttachedAnalysts.Distinct();

            foreach (var analyst in analysts) {
                // Each analyst id matches at most one branch of this chain, and ids that match no
                // branch are ignored.
                if (analyst == new Guid("74C3C7B3-21CC-440D-9AE4-8A041EADC240"))
                    distribution[CountedLicElements.LightFaceRecognition].Add(chDef.Id);
                else if (analyst == new Guid("F5F3730A-715B-402D-A660-EAAE2832A613"))
                    distribution[CountedLicElements.CompleteFaceRecognition].Add(chDef.Id);
                else if (analyst == new Guid("BB3B38A2-22D4-41B1-A577-32F2CF109F2B"))
                    distribution[CountedLicElements.VisitorStatisticsFaceRecognition].Add(chDef.Id);
                else if (analyst == new Guid("B102C212-4E53-3BA0-83A3-E761274BCBA9"))
                    distribution[CountedLicElements.PlateRecognition].Add(chDef.Id);
                else if (analyst == new Guid("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"))
                    distribution[CountedLicElements.Tracking].Add(chDef.Id);
                else if (analyst == new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"))
                    distribution[CountedLicElements.PeopleCounter].Add(chDef.Id);
                else if (analyst == new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124"))
                    distribution[CountedLicElements.HeatMap].Add(chDef.Id);
                else if (analyst == new Guid("35FC4843-AE5F-4954-8C38-B899224ED576"))
                    distribution[CountedLicElements.QueueCounter].Add(chDef.Id);
                else if (analyst == new Guid("EDF48EE0-55B0-75C0-93A0-98E739AA6124"))
                    distribution[CountedLicElements.AbandonedObjects].Add(chDef.Id);
                else if (analyst == new Guid("65051ABD-6493-4078-A187-628A1E04FCEF"))
                    distribution[CountedLicElements.CrowdCounting].Add(chDef.Id);
                else if (analyst == new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220"))
                    distribution[CountedLicElements.FireAndSmoke].Add(chDef.Id);
                else if (analyst == new Guid("C1E048A3-362B-4902-B588-51EA50A4B497"))
                    distribution[CountedLicElements.PersonalControl].Add(chDef.Id);
                else if (analyst == new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
                    distribution[CountedLicElements.FishEye].Add(chDef.Id);
                else if (analyst == new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31"))
                    distribution[CountedLicElements.AutoMarshal].Add(chDef.Id);
                else if (analyst == new Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B"))
                    distribution[CountedLicElements.PeopleCounter3D].Add(chDef.Id);
                else if (analyst == new Guid("AC4507D5-3F91-43B2-BD43-7832E7A984AD"))
                    distribution[CountedLicElements.HardHatDetection].Add(chDef.Id);
                else if (analyst == new Guid("4DB4D1D7-1F67-440F-9ED2-182C78184105"))
                    distribution[CountedLicElements.ShelfFullness].Add(chDef.Id);
            }
        }

        /// <summary>
        /// Each total is the current count of the matching list, so it reflects any RemoveChannel
        /// calls made after construction.
        /// </summary>
        public LicParams GetUsedLicParams() {
            // RegistratorChannels is derived by subtraction, not stored. For example, 10 channels
            // with 7 non-registrator gives 3.
            return new LicParams {
                MaxCameras = _distribution[CountedLicElements.Channels].Count,
                MaxSoundChannels = _distribution[CountedLicElements.Sound].Count,
                MaxPTZChannels = _distribution[CountedLicElements.Ptz].Count,
                MaxFaceDetectorChannels = _distribution[CountedLicElements.FaceDetection].Count,
                MaxInteractiveSearchChannels = _distribution[CountedLicElements.InteractiveSearch].Count,
                MaxCrowdCountingChannels = _distribution[CountedLicElements.CrowdCounting].Count,
                MaxPlateRecognChannels = _distribution[CountedLicElements.PlateRecognition].Count,
                MaxPeopleCntChannels = _distribution[CountedLicElements.PeopleCounter].Count,
                MaxTrackingChannels = _distribution[CountedLicElements.Tracking].Count,
                RegistratorChannels = _distribution[CountedLicElements.Channels].Count -
                                      _distribution[CountedLicElements.NonRegistratorChannels].Count,
                MaxHeatMapChannels = _distribution[CountedLicElements.HeatMap].Count,
                MaxQueueCounterChannels = _distribution[CountedLicElements.QueueCounter].Count,
                MaxAbandonedObjectChannels = _distribution[CountedLicElements.AbandonedObjects].Count,
                MaxReservedChannels = _distribution[CountedLicElements.ReservedChannels].Count,
                MaxFireAndSmokeChannels = _distribution[CountedLicElements.FireAndSmoke].Count,
                MaxPersonalControlChannels = _distribution[CountedLicElements.PersonalControl].Count,
                MaxLoudSoundChannels = _distribution[CountedLicElements.LoudSound].Count,
                MaxFishEyeChannels = _distribution[CountedLicElements.FishEye].Count,
                MaxAutoMarshalChannels = _distribution[CountedLicElements.AutoMarshal].Count,
                MaxPeopleCnt3DChannels = _distribution[CountedLicElements.PeopleCounter3D].Count,
                MaxHardHatDetectionChannels = _distribution[CountedLicElements.HardHatDetection].Count,
                MaxShelfFullnessDetectors = _distribution[CountedLicElements.ShelfFullness].Count,
                MaxLightFaceRecognitionChannels = _distribution[CountedLicElements.LightFaceRecognition].Count,
                MaxCompleteFaceRecognitionChannels = _distribution[CountedLicElements.CompleteFaceRecognition].Count,
                MaxVisitorStatisticsFaceRecognitionChannels = _distribution[CountedLicElements.VisitorStatisticsFaceRecognition].Count,
                MaxCameraBuiltInAnalystChannels = _distribution[CountedLicElements.CameraBuiltInAnalyst].Count,
                MaxPosTerminalChannels = _distribution[CountedLicElements.PosTerminal].Count
            };
        }
    }
}
