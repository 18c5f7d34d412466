/*
 * Declares the raw event for episode creation: it is saved, kept without an archive, excluded from
 * scenarios and placed under the server-events branch of the event tree.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Localization;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Событие возникает, когда создаётся эпизод.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.All, "EpisodeCreated", EventGenerationFrequency.Massive)]
    [EventWithoutArchive]
    [EventNotUseInScenarios]
    [EventLocalizedName("UnifiedLog.EpisodeCreatedEventName")]
    [EventTreePath("EventTree.Server",
        "EventTree.ServerEvents")]
    [Guid("6F7B3826-200B-43AA-BEE4-B2ACDBEF62B1")]
    public class EpisodeCreatedEvent : RawEvent
    {
        /// <inheritdoc />
        public override Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The fixed localized text is wrapped as a single ExtendedText inside a list, so every
            // instance gets the same one-part description.
            return new Events.EventTextDescription(new List<Events.ExtendedText> { new Events.ExtendedText(Strings.UnifiedLog.EventDescriptions.EpisodeCreated) });
        }
    }
}
