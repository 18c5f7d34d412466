/*
 * Immutable, serializable description of a server's platform: operating system, the flags of
 * features the platform disables, and the OS version. PlatformDisabledFeatureChecker reads the
 * flags through a server's PlatformInformation.
 */
using System;
using Gardalor.PlatformDependent.PlatformInfo;

namespace Gardalor.Config
{
    [Serializable, GardalorSerializable]
    public class PlatformInformation
    {
        private readonly PlatformOperatingSystem _operatingSystem;
        private readonly PlatformDisabledFeatures _platformDisabledFeatures;
        private readonly Version _osVerion;

        public PlatformInformation(PlatformOperatingSystem operatingSystem, PlatformDisabledFeatures platformDisabledFeatures, Version osVersion)
        {
            _operatingSystem = operatingSystem;
            _platformDisabledFeatures = platformDisabledFeatures;
            _osVerion = osVersion;
        }

        public PlatformOperatingSystem OperatingSystem
        {
            get { return _operatingSystem; }
        }

        public PlatformDisabledFeatures PlatformDisabledFeatures
        {
            get { return _platformDisabledFeatures; }
        }

        public Version OsVersion
        {
            get { return _osVerion; }
        }

        /// <summary>
        /// Value equality over all three fields. Version's == compares by value and treats two null
        /// versions as equal. Null or an object of another type is unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as PlatformInformation;
            if (other == null)
            {
                return false;
            }

            return OperatingSystem == other.OperatingSystem
                && PlatformDisabledFeatures == other.PlatformDisabledFeatures
                && OsVersion == other.OsVersion;
        }
    }
}
