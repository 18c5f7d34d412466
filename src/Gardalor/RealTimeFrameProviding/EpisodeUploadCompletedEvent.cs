/*
 * Declares the raw event for an episode being saved to the archive, with the same saving, tree and
 * scenario attributes as EpisodeCreatedEvent. Its localized-name key refers to the EpisodeSaved
 * description entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Localization;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие возникает, когда фрагмент видео сохраняется в архив.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.All, "EpisodeUploadCompleted", EventGenerationFrequency.Massive)]
    [EventWithoutArchive]
    [EventNotUseInScenarios]
    [EventLocalizedName("UnifiedLog.EventDescriptions.EpisodeSaved")]
    [EventTreePath("EventTree.Server",
        "EventTree.ServerEvents")]
    [Guid("FAC86E79-C179-41ED-ADFC-EEB720D73AB4")]
    public class EpisodeUploadCompletedEvent : RawEvent
    {
        /// <inheritdoc />
        public override Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // Builds a one-element ExtendedText list from that same EpisodeSaved string.
            return new Events.EventTextDescription(new List<Events.ExtendedText> { new Events.ExtendedText(Strings.UnifiedLog.EventDescriptions.EpisodeSaved) });
        }
    }
}
