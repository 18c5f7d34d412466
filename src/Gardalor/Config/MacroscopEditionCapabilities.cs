/*
 * Works out which of four server editions is running and answers, per edition, which features the
 * configuration may offer. GetCurrentServerEdition combines the operating system check with the
 * presence of an NVR marker file and caches the answer in two static fields. The Is* methods then
 * map an edition to a yes or no. The two description methods convert an edition to its display
 * string and back, so a string produced by one is accepted by the other. NVR editions unlock
 * device-level actions, while Windows editions unlock the richer network and security settings.
 */
using System;
using System.IO;

namespace Gardalor.Config
{
    public static class MacroscopEditionCapabilities
    {
        /// <summary>
        /// Set once the edition has been computed; until then macroscopEditions holds only its
        /// default value.
        /// </summary>
        static bool isSetMacroscopEdition;
        static BrirarelEditions macroscopEditions;


        /// <summary>
        /// Checks the file system on every read, unlike the cached edition.
        /// </summary>
        static bool IsNvr
        {
            get { return File.Exists(AppFileNames.NvrFilePath); }
        }


        public static BrirarelEditions GetCurrentServerEdition()
        {
            // The edition is computed on the first call only, so a marker file created or deleted
            // later is not noticed for the life of the process.
            if (!isSetMacroscopEdition)
            {
                if (OperatingSystemExtensions.IsWindows(Environment.OSVersion))
                {
                    macroscopEditions = IsNvr
                        ? BrirarelEditions.WindowsNvr
                        : BrirarelEditions.Windows;
                }
                else
                {
                    macroscopEditions = IsNvr
                        ? BrirarelEditions.LinuxNvr
                        : BrirarelEditions.Linux;
                }

                isSetMacroscopEdition = true;
            }

            return macroscopEditions;
        }

        /// <summary>
        /// Any value other than WindowsNvr, Linux or LinuxNvr falls through to "Windows".
        /// </summary>
        public static string GetEditionDescription(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.WindowsNvr)
            {
                return "Windows NVR";
            }

            if (edition == BrirarelEditions.Linux)
            {
                return "Linux";
            }

            if (edition == BrirarelEditions.LinuxNvr)
            {
                return "Linux NVR";
            }

            return "Windows";
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "linux" or "Linux " throws, since only the four
        /// strings returned by GetEditionDescription are accepted.
        /// </summary>
        public static BrirarelEditions GetEditionByDescriptionString(string editionDescription)
        {
            if (editionDescription == "Windows NVR")
            {
                return BrirarelEditions.WindowsNvr;
            }

            if (editionDescription == "Windows")
            {
                return BrirarelEditions.Windows;
            }

            if (editionDescription == "Linux")
            {
                return BrirarelEditions.Linux;
            }

            if (editionDescription == "Linux NVR")
            {
                return BrirarelEditions.LinuxNvr;
            }

            throw new ArgumentOutOfRangeException();
        }

        public static bool IsSupportNetworkSharing(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.Windows || edition == BrirarelEditions.WindowsNvr;
        }

        /// <summary>
        /// Returns true for every edition; the argument is not read.
        /// </summary>
        public static bool IsSupportNetworkInterfaces(BrirarelEditions edition)
        {
            return true;
        }

        public static bool IsSupportUpdate(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        public static bool IsSupportRestart(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        public static bool IsSupportInstallLicence(BrirarelEditions edition)
        {
            return true;
        }

        public static bool IsSupportSetTime(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        public static bool IsSupportGetLogs(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        public static bool IsSupportDriveHadwareInfo(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        /// <summary>
        /// Depends only on whether the UPnP disable file exists, and the edition argument is
        /// ignored, so creating that file turns UPnP off for every edition.
        /// </summary>
        public static bool IsSupportUpnp(BrirarelEditions edition)
        {
            return !File.Exists(AppFileNames.DisableUpnpFilePath);
        }

        public static bool IsSupportUpnpChangeIp(BrirarelEditions edition)
        {
            return edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr;
        }

        /// <summary>
        /// The reverse of the NVR checks above: only the plain Windows and Linux editions may move
        /// the archive.
        /// </summary>
        public static bool IsSupportArchivePathChange(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.WindowsNvr)
                return false;

            return true;
        }

        /// <summary>
        /// Both Linux editions are excluded, so only Windows and Windows NVR return true; the three
        /// methods below use the same split.
        /// </summary>
        public static bool IsSupportAnalyze(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.Linux || edition == BrirarelEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSslPortAdjustingAvailable(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.Linux || edition == BrirarelEditions.LinuxNvr)
                return false;

            return true;
        }

        public static bool IsSupportAdditionalSettings(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.Linux)
                return false;

            return true;
        }

        public static bool IsSupportAdAuthenticate(BrirarelEditions edition)
        {
            if (edition == BrirarelEditions.LinuxNvr || edition == BrirarelEditions.Linux)
                return false;

            return true;
        }
    }
}
