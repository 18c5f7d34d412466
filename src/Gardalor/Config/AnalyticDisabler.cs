/*
 * Removes analytics, detectors and external plugins from a channel's configuration when its
 * server's platform disables them. On the Ultra edition it also removes the face-recognition
 * analysts unless UltraLicenseChecks accepts the config. DisableUnsupportedAnalytics runs each
 * per-feature check in turn, and each check asks PlatformDisabledFeatureChecker about one id on
 * the passed server. The channel is changed in place, by removing ids from its collections or by
 * clearing enable flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Config
{
    public static class AnalyticDisabler
    {
        public static void DisableUnsupportedAnalytics(SecChannel channel, CommonConfig config, SecServer server)
        {
            DisabledInteractiveSearchIfUnsupported(channel, server);
            DisabledFaceDetectorIfUnsupported(channel, server);
            DisabledSoundDetectorIfUnsupported(channel, server);
            DisablePluginAnalyticsIfUnsupported(channel, server);
            DisableExternalPluginsIfUnsupported(channel, server);

            // Only the Ultra edition gets this license-based removal, and it runs after all the
            // platform checks.
            if (server.LicParams.ProductEdition == ProductEditions.Ultra)
            {
                DisableFaceAnalystsIfNeed(channel, config);
            }
        }

        /// <summary>
        /// Removes the three ids that PlatformDisabledFeatureChecker maps to FaceRecognitionLight,
        /// FaceRecognitionComplete and FaceRecognitionVisitorStatistics from the analysts, event
        /// processors and event-processor settings. Being public, it applies no edition or license
        /// check of its own.
        /// </summary>
        public static void DisableFaceAnalysts(SecChannel secChannel)
        {
            var faceAnalystsIds = new List<Guid>
                                      {
                                          new Guid("74C3C7B3-21CC-440D-9AE4-8A041EADC240"),
                                          new Guid("F5F3730A-715B-402D-A660-EAAE2832A613"),
                                          new Guid("BB3B38A2-22D4-41B1-A577-32F2CF109F2B")
                                      };

            foreach (Guid id in faceAnalystsIds)
            {
                secChannel.AttachedAnalysts.Remove(id);
                secChannel.AttachedEventProcessors.Remove(id);
                secChannel.EventProcessorsSettings.Remove(id);
            }
        }

        /// <summary>
        /// Works on AttachedAnalystsForEditing. Disabled ids are collected first and removed
        /// afterwards, so the list is not changed inside its own foreach. Except returns distinct
        /// elements, so duplicates also collapse: [A, B, A] with B disabled becomes [A].
        /// </summary>
        private static void DisablePluginAnalyticsIfUnsupported(SecChannel secChannel, SecServer server)
        {
            var unsupportedAnalytics = new List<Guid>();

            foreach (Guid analyticId in secChannel.AttachedAnalystsForEditing)
            {
                if (PlatformDisabledFeatureChecker.IsAnalyticDisabled(analyticId, server))
                {
                    unsupportedAnalytics.Add(analyticId);
                }
            }

            secChannel.AttachedAnalystsForEditing = secChannel.AttachedAnalystsForEditing.Except(unsupportedAnalytics).ToList();
        }

        /// <summary>
        /// Does nothing when interactive search is off. Otherwise the id leaves all three
        /// collections only if the server disables it. The enable flag itself is not written here.
        /// </summary>
        private static void DisabledInteractiveSearchIfUnsupported(SecChannel secChannel, SecServer server)
        {
            if (!secChannel.IsInteractiveSearchEnabled)
            {
                return;
            }

            var interactiveSearchId = Guid.Parse("11EA4B56-559B-4AB7-B8A7-80EB116BF56D");
            var isDisabled = PlatformDisabledFeatureChecker.IsAnalyticDisabled(interactiveSearchId, server);
            if (!isDisabled)
            {
                return;
            }

            secChannel.AttachedAnalysts.Remove(interactiveSearchId);
            secChannel.AttachedEventProcessors.Remove(interactiveSearchId);
            secChannel.EventProcessorsSettings.Remove(interactiveSearchId);
        }

        /// <summary>
        /// Same pattern as the interactive-search check, but it also clears
        /// IsLegacyFaceDetectorEnabled after removing the id.
        /// </summary>
        private static void DisabledFaceDetectorIfUnsupported(SecChannel secChannel, SecServer server)
        {
            if (!secChannel.IsFaceDetectorEnabled)
            {
                return;
            }

            var faceDetectorId = Guid.Parse("57EA4B56-559B-4AB7-B8A7-80EB116BF56D");
            var isDisabled = PlatformDisabledFeatureChecker.IsAnalyticDisabled(faceDetectorId, server);
            if (!isDisabled)
            {
                return;
            }

            secChannel.AttachedAnalysts.Remove(faceDetectorId);
            secChannel.AttachedEventProcessors.Remove(faceDetectorId);
            secChannel.EventProcessorsSettings.Remove(faceDetectorId);
            secChannel.IsLegacyFaceDetectorEnabled = false;
        }

        /// <summary>
        /// The sound detector is governed only by its flag. When the server disables the id mapped
        /// to SoundDetector, the flag goes false and no collection is touched.
        /// </summary>
        private static void DisabledSoundDetectorIfUnsupported(SecChannel secChannel, SecServer server)
        {
            if (!secChannel.SoundDetectorEnable)
            {
                return;
            }

            var isDisabled = PlatformDisabledFeatureChecker.IsAnalyticDisabled(Guid.Parse("07EA4B56-559B-4AB7-B8A7-80EB116BF56D"), server);
            if (!isDisabled)
            {
                return;
            }

            secChannel.SoundDetectorEnable = false;
        }

        /// <summary>
        /// Ids are gathered first and removed in a second loop, so AttachedEventProcessors is not
        /// modified while it is enumerated. Matches leave AttachedEventProcessors and
        /// EventProcessorsSettings only.
        /// </summary>
        private static void DisableExternalPluginsIfUnsupported(SecChannel secChannel, SecServer server)
        {
            var unsupportedExternalPluginsIds = new List<Guid>();

            foreach (Guid externalPluginId in secChannel.AttachedEventProcessors)
            {
                if (PlatformDisabledFeatureChecker.IsExternalPluginDisabled(externalPluginId, server))
                {
                    unsupportedExternalPluginsIds.Add(externalPluginId);
                }
            }

            foreach (Guid unsupportedExternalPluginsId in unsupportedExternalPluginsIds)
            {
                secChannel.AttachedEventProcessors.Remove(unsupportedExternalPluginsId);
                secChannel.EventProcessorsSettings.Remove(unsupportedExternalPluginsId);
            }
        }

        /// <summary>
        /// An accepted config keeps the face analysts; any other result removes them.
        /// </summary>
        private static void DisableFaceAnalystsIfNeed(SecChannel secChannel, CommonConfig commonConfig)
        {
            if (UltraLicenseChecks.IsConfigApplicableToUltraLicense(commonConfig))
            {
                return;
            }

            DisableFaceAnalysts(secChannel);
        }
    }
}
