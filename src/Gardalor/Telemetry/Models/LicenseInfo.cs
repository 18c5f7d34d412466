/*
 * Flattens licensing data into telemetry. It takes two LicParams: the first holds the licensed
 * limits and feature flags, the second holds current usage in the same fields. The constructor
 * copies the product type and feature flags from the first object. FillLicenceParametersInfo then
 * builds a label, maximum and used entry for each field read, in a fixed order. All properties are
 * get-only, so the object is fixed after construction.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class LicenseInfo
    {
        /// <summary>
        /// Entries keep the order in which FillLicenceParametersInfo adds them; consumers can match
        /// on the string labels.
        /// </summary>
        public List<LicenceParameterInfo> LicenseParameters { get; }
        public ProductTypes ProductType { get; }

        public bool MaxClientsLimited { get; }
        public bool MultiLanguage { get; }
        public bool FacesDatabaseLimited { get; }
        public bool TimeLimited { get; }
        public bool VideoWallEnabled { get; }

        /// <summary>
        /// Both arguments are dereferenced without null checks, so passing null for either one
        /// throws NullReferenceException.
        /// </summary>
        public LicenseInfo(LicParams licenseParameters, LicParams usedLicenseParameters)
        {
            // The source flag is negative, so it is inverted here: IsVideoWallDisabled false gives
            // VideoWallEnabled true.
            var videoWallEnabled = !licenseParameters.IsVideoWallDisabled;

            // The list must exist before FillLicenceParametersInfo runs, since that method only
            // appends to it.
            LicenseParameters = new List<LicenceParameterInfo>();

            ProductType = licenseParameters.ProductType;
            MaxClientsLimited = licenseParameters.IsMaxClientsLimited;
            MultiLanguage = licenseParameters.IsMultiLanguage;
            FacesDatabaseLimited = licenseParameters.IsFaceRecognDatabaseLimited;
            TimeLimited = licenseParameters.IsTimeLimited;
            VideoWallEnabled = videoWallEnabled;

            FillLicenceParametersInfo(licenseParameters, usedLicenseParameters);
        }

        /// <summary>
        /// Each call reads the same-named field from both objects: the limit from
        /// licenceParameters, the usage from usedLicenceParameters. For example, a licensed
        /// MaxCameras of 64 with a used MaxCameras of 10 gives the entry ("Cameras", 64, 10).
        /// Adding a parameter means adding a call here with a label and both reads.
        /// </summary>
        private void FillLicenceParametersInfo(LicParams licenceParameters, LicParams usedLicenceParameters)
        {
            // Labels drop the Max prefix of the field names they come from, as with
            // "ReservedChannels" for MaxReservedChannels.
            LicenseParameters.Add(CreateLicenseParameterInfo("ReservedChannels", 
                licenceParameters.MaxReservedChannels, usedLicenceParameters.MaxReservedChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("AbandonedObjectChannels", 
                licenceParameters.MaxAbandonedObjectChannels, usedLicenceParameters.MaxAbandonedObjectChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("AutoMarshalChannels", 
                licenceParameters.MaxAutoMarshalChannels, usedLicenceParameters.MaxAutoMarshalChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("Cameras", 
                licenceParameters.MaxCameras, usedLicenceParameters.MaxCameras));

            LicenseParameters.Add(CreateLicenseParameterInfo("Clients", 
                licenceParameters.MaxClients, usedLicenceParameters.MaxClients));

            LicenseParameters.Add(CreateLicenseParameterInfo("CrowdCountingChannels", 
                licenceParameters.MaxCrowdCountingChannels, usedLicenceParameters.MaxCrowdCountingChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("FaceDetectorChannels", 
                licenceParameters.MaxFaceDetectorChannels, usedLicenceParameters.MaxFaceDetectorChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("BasicFaceRecognChannels", 
                licenceParameters.MaxFaceRecognDatabaseSize, usedLicenceParameters.MaxFaceRecognDatabaseSize));

            LicenseParameters.Add(CreateLicenseParameterInfo("LightFaceRecognChannels", 
                licenceParameters.MaxLightFaceRecognitionChannels, usedLicenceParameters.MaxLightFaceRecognitionChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("CompleteFaceRecognChannels", 
                licenceParameters.MaxCompleteFaceRecognitionChannels, usedLicenceParameters.MaxCompleteFaceRecognitionChannels));

            // This label keeps the Max prefix, so anything that matches on labels must use it
            // exactly as written.
            LicenseParameters.Add(CreateLicenseParameterInfo("MaxVisitorStatisticsFaceRecognChannels",
                licenceParameters.MaxVisitorStatisticsFaceRecognitionChannels, usedLicenceParameters.MaxVisitorStatisticsFaceRecognitionChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("FireAndSmokeChannels", 
                licenceParameters.MaxFireAndSmokeChannels, usedLicenceParameters.MaxFireAndSmokeChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("FireAndSmokeChannels", 
                licenceParameters.MaxFireAndSmokeChannels, usedLicenceParameters.MaxFireAndSmokeChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("ReservedChannels", 
                licenceParameters.MaxReservedChannels, usedLicenceParameters.MaxReservedChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("FishEyeChannels", 
                licenceParameters.MaxFishEyeChannels, usedLicenceParameters.MaxFishEyeChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("HardHatDetectionChannels", 
                licenceParameters.MaxHardHatDetectionChannels, usedLicenceParameters.MaxHardHatDetectionChannels));

            // The label says channels while the fields it reads are MaxShelfFullnessDetectors.
            LicenseParameters.Add(CreateLicenseParameterInfo("ShelfFullnessChannels", 
                licenceParameters.MaxShelfFullnessDetectors, usedLicenceParameters.MaxShelfFullnessDetectors));

            LicenseParameters.Add(CreateLicenseParameterInfo("HeatMapChannels", 
                licenceParameters.MaxHeatMapChannels, usedLicenceParameters.MaxHeatMapChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("InteractiveSearchChannels", 
                licenceParameters.MaxInteractiveSearchChannels, usedLicenceParameters.MaxInteractiveSearchChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("CrowdCountingChannels", 
                licenceParameters.MaxCrowdCountingChannels, usedLicenceParameters.MaxCrowdCountingChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("LoudSoundChannels", 
                licenceParameters.MaxLoudSoundChannels, usedLicenceParameters.MaxLoudSoundChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("PTZChannels", 
                licenceParameters.MaxPTZChannels, usedLicenceParameters.MaxPTZChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("PeopleCnt3DChannels", 
                licenceParameters.MaxPeopleCnt3DChannels, usedLicenceParameters.MaxPeopleCnt3DChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("PersonalControlChannels", 
                licenceParameters.MaxPersonalControlChannels, usedLicenceParameters.MaxPersonalControlChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("PlateRecognChannels", 
                licenceParameters.MaxPlateRecognChannels, usedLicenceParameters.MaxPlateRecognChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("QueueCounterChannels", 
                licenceParameters.MaxQueueCounterChannels, usedLicenceParameters.MaxQueueCounterChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("PeopleCntChannels", 
                licenceParameters.MaxPeopleCntChannels, usedLicenceParameters.MaxPeopleCntChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("Servers", 
                licenceParameters.MaxServers, usedLicenceParameters.MaxServers));

            LicenseParameters.Add(CreateLicenseParameterInfo("SoundChannels", 
                licenceParameters.MaxSoundChannels, usedLicenceParameters.MaxSoundChannels));

            LicenseParameters.Add(CreateLicenseParameterInfo("TrackingChannels", 
                licenceParameters.MaxTrackingChannels, usedLicenceParameters.MaxTrackingChannels));

            // RegistratorChannels has no Max prefix on either object, yet it is stored as the
            // maximum and used pair like the others.
            LicenseParameters.Add(CreateLicenseParameterInfo("RegistratorChannels", 
                licenceParameters.RegistratorChannels, usedLicenceParameters.RegistratorChannels));

            // The time limit goes through the same integer pairing, so its used value comes from
            // the second object's TimeLimitIntValue too.
            LicenseParameters.Add(CreateLicenseParameterInfo("TimeLimitIntValue", 
                licenceParameters.TimeLimitIntValue, usedLicenceParameters.TimeLimitIntValue));
        }

        /// <summary>
        /// A single place to construct entries; initialCount becomes Max and usedCount becomes
        /// Used.
        /// </summary>
        private LicenceParameterInfo CreateLicenseParameterInfo(string name,
            int initialCount, int usedCount)
        {
            return new LicenceParameterInfo(name, initialCount, usedCount);
        }
    }
}
