/*
 * Decides whether an analytic or external plugin is disabled on a server's platform. It maps the
 * id to one PlatformDisabledFeatures flag and tests that flag against the flags the server's
 * PlatformInformation reports. Two static tables keep analytics and external plugins apart. An id
 * missing from the relevant table, or a null server, counts as not disabled. AnalyticDisabler uses
 * these answers to strip unsupported features from channel configurations.
 */
using System;
using System.Collections.Generic;
using Gardalor.PlatformDependent.PlatformInfo;

namespace Gardalor.Config
{
    public static class PlatformDisabledFeatureChecker
    {
        #pragma warning disable
        /// <summary>
        /// Maps each analytic id to the single flag it depends on. Collection initializers call
        /// Add, so a repeated Guid would throw during type initialization, and every later use of
        /// the class would fail with TypeInitializationException. The three face-recognition ids
        /// match those DisableFaceAnalysts removes. The sound detector, face detector and
        /// interactive-search ids match those AnalyticDisabler parses.
        /// </summary>
        private static readonly Dictionary<Guid, PlatformDisabledFeatures> AnalyticsToPlatformDisabledFeaturesMap =
            new Dictionary<Guid, PlatformDisabledFeatures>
            {
                { new Guid("86C4DA90-11F3-4EF6-9420-8EAEB1D565A0"), PlatformDisabledFeatures.Tracking },
                { new Guid("4DB4D1D7-1F67-440F-9ED2-182C78184105"), PlatformDisabledFeatures.ShelfFullness },
                { new Guid("3FD6A594-8795-44F9-B1E1-8D53112E518C"), PlatformDisabledFeatures.PeoplesCounter },
                { new Guid("19E81851-F745-4F71-AE70-1D4B7BC3900B"), PlatformDisabledFeatures.PeoplesCounter3D },
                { new Guid("B102C212-4E53-3BA0-83A3-E761274BCBA9"), PlatformDisabledFeatures.PlateRecognitionVit },
                { new Guid("5E779E1C-6AC9-4561-A004-1F4B11760B31"), PlatformDisabledFeatures.PlateRecognitionAutoMarshal },
                { new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124"), PlatformDisabledFeatures.HeatMap },
                { new Guid("AC4507D5-3F91-43B2-BD43-7832E7A984AD"), PlatformDisabledFeatures.HardHatDetector },
                { new Guid("EDF48EE0-55B0-75C0-93A0-98E739AA6124"), PlatformDisabledFeatures.AbandonedObjects },
                { new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"), PlatformDisabledFeatures.FishEye },
                { new Guid("F41B3543-2738-4D8B-9FCE-E2399A7E9220"), PlatformDisabledFeatures.SmokeFireDetector },
                { new Guid("35FC4843-AE5F-4954-8C38-B899224ED576"), PlatformDisabledFeatures.QueueCounter },
                { new Guid("65051ABD-6493-4078-A187-628A1E04FCEF"), PlatformDisabledFeatures.CrowdCounter },
                { new Guid("87206A47-7423-4060-B4EC-A9EFC518EA78"), PlatformDisabledFeatures.AutoZoom },
                { new Guid("74C3C7B3-21CC-440D-9AE4-8A041EADC240"), PlatformDisabledFeatures.FaceRecognitionLight },
                { new Guid("F5F3730A-715B-402D-A660-EAAE2832A613"), PlatformDisabledFeatures.FaceRecognitionComplete },
                { new Guid("BB3B38A2-22D4-41B1-A577-32F2CF109F2B"), PlatformDisabledFeatures.FaceRecognitionVisitorStatistics },
                { new Guid("37EA4B56-949B-4AB7-B8A7-80EB116BF56D"), PlatformDisabledFeatures.TamperingDetector },
                { new Guid("C1E048A3-362B-4902-B588-51EA50A4B497"), PlatformDisabledFeatures.ActivityMonitoring },
                { new Guid("07EA4B56-559B-4AB7-B8A7-80EB116BF56D"), PlatformDisabledFeatures.SoundDetector },
                { new Guid("57EA4B56-559B-4AB7-B8A7-80EB116BF56D"), PlatformDisabledFeatures.FaceDetector },
                { new Guid("11EA4B56-559B-4AB7-B8A7-80EB116BF56D"), PlatformDisabledFeatures.InteractiveSearch }
            };

        /// <summary>
        /// Same shape for external plugin ids, consulted only by IsExternalPluginDisabled; an id in
        /// one table is never looked up in the other.
        /// </summary>
        private static readonly Dictionary<Guid, PlatformDisabledFeatures> ExternalPluginsIdsToPlatformDisabledFeaturesMap =
            new Dictionary<Guid, PlatformDisabledFeatures>
            {
                { new Guid("BBC8E094-EBDD-41D0-8646-2A43ED894A5B"), PlatformDisabledFeatures.OrionPlugin },
                { new Guid("A34B6471-E1F2-4CB5-B5B7-19BEAE001A5A"), PlatformDisabledFeatures.SiemensPlugin },
                { new Guid("11054817-12A5-4B00-BA53-2D5B17D0A09E"), PlatformDisabledFeatures.AndromedaPlugin },
                { new Guid("0605D2FD-CA0A-49B2-9B52-82A6A30FA1A0"), PlatformDisabledFeatures.RusGuardPlugin },
                { new Guid("0C67EB0B-0300-4D19-A52D-D136B0F12034"), PlatformDisabledFeatures.GyrfalconPlugin },
                { new Guid("F39F1719-6414-45E1-B034-986A5E690C7B"), PlatformDisabledFeatures.RayPlugin },
                { new Guid("4F4DB520-1BA3-486A-A996-E4FD78743367"), PlatformDisabledFeatures.HoneywellProWatchPlugin },
                { new Guid("296D3C81-AEFB-4B1C-9743-9ED1870BA5B6"), PlatformDisabledFeatures.ParsecPlugin },
                { new Guid("8F540145-66AA-4E67-87A3-17413C1C7A56"), PlatformDisabledFeatures.ExternalSystemSync },
                { new Guid("FBB6E858-4BA3-4E94-9F09-A462954B7B4E"), PlatformDisabledFeatures.PaxtonPlugin },
                { new Guid("B8DB5BC2-3D5F-4C4E-8774-0F09238290D8"), PlatformDisabledFeatures.OrionModulePlugin },
                { new Guid("87054AD1-6EC0-4CD0-8DBC-FDF8D9D29B8C"), PlatformDisabledFeatures.PosTerminalPlugin },
            };
        #pragma warning restore

        /// <summary>
        /// A null server means no platform restriction, so nothing is disabled. HasFlag is true
        /// when every bit of feature is set in the server's value: with Tracking | HeatMap
        /// reported, asking for HeatMap gives true.
        /// </summary>
        public static bool IsFeatureDisabled(PlatformDisabledFeatures feature, SecServer server)
        {
            if (server == null)
            {
                return false;
            }

            return server.PlatformInformation.PlatformDisabledFeatures.HasFlag(feature);
        }

        /// <summary>
        /// Looks only in the external-plugin table; an unlisted id returns false before the server
        /// is consulted.
        /// </summary>
        public static bool IsExternalPluginDisabled(Guid externalPluginId, SecServer server)
        {
            PlatformDisabledFeatures feature;
            if (!ExternalPluginsIdsToPlatformDisabledFeaturesMap.TryGetValue(externalPluginId, out feature))
            {
                return false;
            }

            return IsFeatureDisabled(feature, server);
        }

        /// <summary>
        /// Traced for the sound detector: its id maps to SoundDetector, so the result is true
        /// exactly when the server's flags contain SoundDetector. AnalyticDisabler then clears the
        /// channel's sound flag. Unlisted ids return false.
        /// </summary>
        public static bool IsAnalyticDisabled(Guid analyticId, SecServer server)
        {
            PlatformDisabledFeatures feature;
            if (!AnalyticsToPlatformDisabledFeaturesMap.TryGetValue(analyticId, out feature))
            {
                return false;
            }

            return IsFeatureDisabled(feature, server);
        }
    }
}
