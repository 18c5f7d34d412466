using System;
using System.IO;

namespace Gardalor.Config
{
    /// <summary>
    /// Maps the running server to an edition and says which features each edition offers. An NVR
    /// edition is recognized only by the presence of a marker file.
    /// </summary>
    public static class MacroscopEditionCapabilities
    {
        static bool isSetMacroscopEdition;
        static MacroscopEditions macroscopEditions;


        /// <summary>
        /// Checks the file system on every read; GetCurrentServerEdition reads it only once.
        /// </summary>
        static bool IsNvr
        {
            get { return File.Exists(NvrMarkerPaths.NvrMarkerFilePath); }
        }


        /// <summary>
        /// The edition is worked out on the first call and cached for the life of the process.
        /// Creating or deleting the marker file later has no effect until restart.
        /// </summary>
        public static MacroscopEditions GetCurrentServerEdition()
        {
            if (!isSetMacroscopEdition)
            {
                // Any OS that is not Windows counts as Linux.
                if (OperatingSystemChecks.IsWindows(Environment.OSVersion))
                {
                    macroscopEditions = IsNvr
                        ? MacroscopEditions.WindowsNvr
                        : MacroscopEditions.Windows;
                }
                else
                {
                    macroscopEditions = IsNvr
                        ? MacroscopEditions.LinuxNvr
                        : MacroscopEditions.Linux;
                }

                isSetMacroscopEdition = true;
            }

            return macroscopEditions;
        }

        /// <summary>
        /// Any value other than the three checked falls back to "Windows".
        /// </summary>
        public static string GetEditionDescription(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.WindowsNvr)
            {
                return "Windows NVR";
            }

            if (edition == MacroscopEditions.Linux)
            {
                return "Linux";
            }

            if (edition == MacroscopEditions.LinuxNvr)
            {
                return "Linux NVR";
            }

            return "Windows";
        }

        /// <summary>
        /// Needs an exact, case-sensitive match on the strings GetEditionDescription produces.
        /// Anything else, null included, throws ArgumentOutOfRangeException.
        /// </summary>
        public static MacroscopEditions GetEditionByDescriptionString(string editionDescription)
        {
            if (editionDescription == "Windows NVR")
            {
                return MacroscopEditions.WindowsNvr;
            }

            if (editionDescription == "Windows")
            {
                return MacroscopEditions.Windows;
            }

            if (editionDescription == "Linux")
            {
                return MacroscopEditions.Linux;
            }

            if (editionDescription == "Linux NVR")
            {
                return MacroscopEditions.LinuxNvr;
            }

            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Offered only on the two Windows editions.
        /// </summary>
        public static bool IsSupportNetworkSharing(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.Windows || edition == MacroscopEditions.WindowsNvr;
        }

        /// <summary>
        /// Gives the same answer for every edition.
        /// </summary>
        public static bool IsSupportNetworkInterfaces(MacroscopEditions edition)
        {
            return true;
        }

        /// <summary>
        /// Update, restart, time setting, log retrieval and drive hardware info are offered only on
        /// the NVR editions.
        /// </summary>
        public static bool IsSupportUpdate(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        public static bool IsSupportRestart(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        public static bool IsSupportInstallLicence(MacroscopEditions edition)
        {
            return true;
        }

        public static bool IsSupportSetTime(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        public static bool IsSupportGetLogs(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        public static bool IsSupportDriveHadwareInfo(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        /// <summary>
        /// Depends only on the UPnP flag, not on the edition passed in.
        /// </summary>
        public static bool IsSupportUpnp(MacroscopEditions edition)
        {
            return !UpnpFeatureFlags.UpnpDisabled;
        }

        public static bool IsSupportUpnpChangeIp(MacroscopEditions edition)
        {
            return edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr;
        }

        /// <summary>
        /// The archive path cannot be changed on either NVR edition.
        /// </summary>
        public static bool IsSupportArchivePathChange(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.WindowsNvr)
                return false;

            return true;
        }

        /// <summary>
        /// Analysis, SSL port adjustment, additional settings and AD authentication are not offered
        /// on either Linux edition.
        /// </summary>
        public static bool IsSupportAnalyze(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.Linux || edition == MacroscopEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSslPortAdjustingAvailable(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.Linux || edition == MacroscopEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSupportAdditionalSettings(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.Linux)
                return false;

            return true;
        }

        public static bool IsSupportAdAuthenticate(MacroscopEditions edition)
        {
            if (edition == MacroscopEditions.LinuxNvr || edition == MacroscopEditions.Linux)
                return false;

            return true;
        }
    }
}
