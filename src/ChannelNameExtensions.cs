/*
 * Builds a map from analyst id to display name. It takes names from the plugin host's video
 * analysts, then its analyst clients, then three fixed detector ids given localized captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ChannelNameExtensions
{
    private static readonly Guid FaceDetectorId = new Guid("57EA4B56-559B-4AB7-B8A7-80EB116BF56D");
    private static readonly Guid LpChangeDetectorId = new Guid("11EA4B56-559B-4AB7-B8A7-80EB116BF56D");
    private static readonly Guid SoundDetectorId = new Guid("07EA4B56-559B-4AB7-B8A7-80EB116BF56D");

    public static Dictionary<Guid, string> ToNameDictionary(this PluginHost pluginHost)
    {
        var result = pluginHost.VideoAnalysts.ToDictionary(definition => definition.Key,
            definition => definition.Value.Name);

        // Indexer assignment lets a client that shares an analyst's id overwrite that name instead
        // of throwing.
        foreach (var definition in pluginHost.VideoAnalystClients)
            result[definition.Key] = definition.Value.Name;
        // The fixed ids are written last, so they override any plugin entry with the same id.
        result[LpChangeDetectorId] = Localization.Strings.Configurator.ChannelTab.InteractiveSearch;
        result[SoundDetectorId]= Localization.Strings.Configurator.ChannelTab.SoundDetector;
        result[FaceDetectorId]= Localization.Strings.Configurator.ChannelTab.FaceDetector;
        return result;
    }
}
