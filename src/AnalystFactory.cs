/*
 * Builds the video analyst plugins attached to a channel in two stages. CreateBaseAnalysts runs
 * first: it finds each attached analyst that is a DependentVideoAnalyst, groups these by
 * BaseAnalystId, and creates one base analyst per group. CreateAnalysts then creates one instance
 * per distinct attached id and sends its events to the channel's forwarder. It initializes
 * dependent analysts against the base from that dictionary, and through its ref parameters it
 * collects whether full decoding is needed and the shortest frame interval wanted. A failure is
 * logged for that analyst alone, which is then left out, and the rest of the channel carries on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.Analysis;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

internal class AnalystFactory
{
    /// <summary>
    /// The two ref values are only ever set to true or lowered, never reset, so the caller's
    /// starting values act as the baseline; TimeSpan.MaxValue is the value the parameter builder
    /// treats as no request.
    /// </summary>
    public List<VideoAnalyst> CreateAnalysts(
        SecChannel chDef,
        IPluginAnalystToolSet analystToolSet,
        ChannelEventForwarder eventGenerator,
        IPluginsConfigReader pluginsConfigReader,
        ServerRole serverRole,
        ref bool useFullDecodingForAnalysts,
        ref TimeSpan analystsWantMaxTimeBetweenFrames,
        Dictionary<Guid, BaseVideoAnalyst> baseAnalysts)
    {
        var hwmd1987 = new Guid("F5F3730A-715B-402D-A660-EAAE2832A613");
        var hwmd8K = new Guid("BB3B38A2-22D4-41B1-A577-32F2CF109F2B");
        bool hasHWMD1987 = chDef.AttachedAnalysts.Any(a => a.Equals(hwmd1987));
        bool hasHWMD8K = chDef.AttachedAnalysts.Any(a => a.Equals(hwmd8K));
        // True when the hwmd8K id is attached but hwmd1987 is not; every analyst on the channel
        // receives this as AnalystMiscData.
        bool isHWMD8KProxy = !hasHWMD1987 && hasHWMD8K;

        var analysts = new List<VideoAnalyst>();
        // Tracks ids already handled, so a duplicate entry in AttachedAnalysts produces only one
        // instance.
        var plugins = new HashSet<Guid>();
        foreach (var analystId in chDef.AttachedAnalysts)
        {
            if (plugins.Contains(analystId))
            {
                continue;
            }

            plugins.Add(analystId);

            try
            {
                // Captures this iteration's analystId, so each analyst's events reach the
                // forwarder tagged with its own id.
                void HandleExtEvent(RawEvent extEvent, bool isAlarm)
                {
                    eventGenerator.OnAnalystEvent(extEvent, isAlarm, analystId);
                }

                // Ids unknown to the plugin host are skipped; the warning is left out for one
                // specific id only.
                if (!ApplicationHost.PluginHost.Plugins.ContainsKey(analystId))
                {
                    if (analystId != new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
                    {
                        LogHost.LogWarning(string.Format("Failed to load analyst id = {0} on channel {1}", analystId, chDef.Name));
                    }

                    continue;
                }

                // If the plugin type is not a VideoAnalyst, the cast yields null, and the next
                // line throws into the outer catch, which logs it and skips the analyst.
                var analyst = Activator.CreateInstance(ApplicationHost.PluginHost.Plugins[analystId].PluginType) as VideoAnalyst;

                analyst.GenerateEvent = HandleExtEvent;
                // PluginSettings is a value type here: both fields are assigned before it is used,
                // and it is copied into the environment below.
                PluginSettings pluginSettings;
                pluginSettings.channelSpecificSettings = null;
                pluginSettings.generalSettings = null;
                // A settings read failure is only logged; the analyst is still initialized with
                // whichever fields were filled before the exception, or null.
                try
                {
                    var pluginsConfigDeserializer = new AnalystSettingsDeserializer();
                    pluginSettings.channelSpecificSettings = pluginsConfigDeserializer.FindAndDeserializeSettingsInChannel(analystId, chDef);
                    if (pluginsConfigReader.ConfigExists)
                    {
                        pluginSettings.generalSettings = pluginsConfigReader.FindGeneralPluginSettings(analystId);
                    }
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "Failed to read analyst configuration");
                }

                var pluginEnvironment = CreatePluginEnvironment(chDef, serverRole);
                pluginEnvironment.pluginSettings = pluginSettings;

                pluginEnvironment.channelSettings.AnalystMiscData = isHWMD8KProxy;

                if (analyst is DependentVideoAnalyst dependentAnalyst)
                {
                    Guid baseAnalystId = dependentAnalyst.BaseAnalystId;
                    // The indexer throws KeyNotFoundException when the base analyst was not
                    // created, and the outer catch logs it and skips this analyst.
                    dependentAnalyst.Initialize(
                        chDef.Id,
                        analystToolSet,
                        pluginEnvironment,
                        baseAnalysts[baseAnalystId]);
                }
                else
                {
                    analyst.Initialize(chDef.Id, analystToolSet, pluginEnvironment);
                }

                analysts.Add(analyst);

                // One analyst without partly decoded frame support is enough to force full
                // decoding for the channel.
                if (!analyst.SupportsPartlyDecodedFrames)
                {
                    useFullDecodingForAnalysts = true;
                }

                // Keeps the smallest interval: analysts wanting 500 ms and 200 ms leave 200 ms.
                if (analyst.MaxTimeBetweenFrames < analystsWantMaxTimeBetweenFrames)
                {
                    analystsWantMaxTimeBetweenFrames = analyst.MaxTimeBetweenFrames;
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Format("failed to initialize analyst with id {0}", analystId));
            }
        }

        return analysts;
    }

    /// <summary>
    /// The first pass creates throwaway instances only to read BaseAnalystId; non-dependent
    /// analysts are skipped. The second pass gives each base analyst a list holding each
    /// dependent's channel settings, in attached order.
    /// </summary>
    public Dictionary<Guid, BaseVideoAnalyst> CreateBaseAnalysts(SecChannel chDef, IPluginAnalystToolSet analystToolSet, ServerRole serverRole)
    {
        var dependentAnalysts = new Dictionary<Guid, List<Guid>>();
        foreach (var analystId in chDef.AttachedAnalysts)
        {
            try
            {
                if (!ApplicationHost.PluginHost.Plugins.ContainsKey(analystId))
                {
                    if (analystId != new Guid("A20F7DEA-F95E-4259-854D-85A2CC3D63D2"))
                    {
                        LogHost.LogWarning(string.Format("Failed to load analyst id = {0} on channel {1}", analystId, chDef.Name));
                    }

                    continue;
                }

                var analyst = (Activator.CreateInstance(ApplicationHost.PluginHost.Plugins[analystId].PluginType) as VideoAnalyst) as DependentVideoAnalyst;

                if (analyst == null)
                {
                    continue;
                }

                var baseAnalystId = analyst.BaseAnalystId;

                if (dependentAnalysts.ContainsKey(baseAnalystId))
                {
                    dependentAnalysts[baseAnalystId].Add(analystId);
                }
                else
                {
                    dependentAnalysts.Add(baseAnalystId, new List<Guid> { analystId });
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Format("Failed to get base analyst for analyst with id {0}", analystId));
            }
        }

        var baseAnalysts = new Dictionary<Guid, BaseVideoAnalyst>();
        var pluginsConfigDeserializer = new AnalystSettingsDeserializer();

        foreach (var entry in dependentAnalysts)
        {
            var baseAnalystId = entry.Key;
            var depedentIds = entry.Value;

            try
            {
                // The indexer throws when the base id is not a loaded plugin; the catch below logs
                // it, and that base is left out of the result.
                var analyst = Activator.CreateInstance(ApplicationHost.PluginHost.Plugins[baseAnalystId].PluginType) as BaseVideoAnalyst;
                if (analyst == null)
                {
                    throw new NullReferenceException("Base analyst is null");
                }

                var pluginSettings = new List<object>(depedentIds.Count);
                foreach (var dependedAnalystId in depedentIds)
                {
                    var settings = pluginsConfigDeserializer.FindAndDeserializeSettingsInChannel(dependedAnalystId, chDef);
                    pluginSettings.Add(settings);
                }

                var pluginEnvironment = CreatePluginEnvironment(chDef, serverRole);
                pluginEnvironment.pluginSettings.channelSpecificSettings = pluginSettings;
                analyst.Initialize(chDef.Id, analystToolSet, pluginEnvironment);

                baseAnalysts[baseAnalystId] = analyst;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, string.Format("Failed to initialize base analyst with id {0}", baseAnalystId));
            }
        }

        return baseAnalysts;
    }

    private static PluginEnvironment CreatePluginEnvironment(
        SecChannel chDef,
        ServerRole serverRole)
    {
        // A null Zones list yields an empty zone list rather than null.
        var mdZones = new List<MDZone>();
        if (chDef.Zones != null)
        {
            foreach (MDZoneDef zone in chDef.Zones)
            {
                mdZones.Add(new MDZone(zone.Map, 10, zone.MinObjWidth, zone.MinObjHeight, zone.ZoneId));
            }
        }

        var channelEnvironment = new AnalystEnvironment
        {
            mdZones = mdZones,
            perspectiveSettings = chDef.PerspectiveSettings,
            ServerRole = serverRole,
        };

        // Each call builds a new environment, so each analyst gets its own settings object.
        return new PluginEnvironment
        {
            channelSettings = channelEnvironment,
        };
    }
}
