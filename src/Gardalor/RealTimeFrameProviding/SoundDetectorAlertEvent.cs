/*
 * Defines an analyser event that is saved to the log under a fixed key and used in the HTTP API.
 * EventSourceAttribute binds it to a fixed source id, and it has a fixed localized description.
 */
using System;
using System.Runtime.InteropServices;

using Gardalor.Events;

using Localization;

namespace Gardalor.RealTimeFrameProviding
{
    [Serializable]
    [GardalorSerializable]
    [Guid("7DA43299-9C0D-4043-9183-E947B5F6BDCA")]
    [EventTreePath("EventTree.Analysers")]
    [EventLocalizedName("GUI.SoundDetector.LoudSoundEvent")]
    [EventSaveable(EventSaveMode.AddToLog, "LoudSound")]
    [EventIsUsedInHttpApiAttribute]
    [EventSourceAttribute("07EA4B56-559B-4AB7-B8A7-80EB116BF56D")]
    public class SoundDetectorAlertEvent : RawEvent
    {
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // string.Format gets no arguments, so the localized text passes through after parsing.
            // The converter is not used.
            return new EventTextDescription(string.Format(Strings.GUI.SoundDetector.LoudSoundEventComment));
        }
    }
}
