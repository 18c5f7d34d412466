/*
 * Archive event that records setting a camera output port to a value. It keeps the port id and the
 * value as optional saved fields 0 and 1, and puts both numbers into a localized description.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.Archiving;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
    [Serializable]
    [EventSaveable(EventSaveMode.Always, LowLevelType = EventTypes.SetCameraOutput, SavingFrequency = EventGenerationFrequency.MostFrequent)]
    [EventNotUseInScenarios]
    [EventTreePath(@"EventTree.Device", @"EventTree.Signals")]
    [EventLocalizedName("UnifiedLog.SetCameraOutputEventName")]
    [GardalorSerializable]
    [System.Runtime.InteropServices.GuidAttribute("757A28B4-0AB0-405B-817C-C308AA418AFC")]
    public class SetCameraOutputEvent : RawEvent
    {
        /// <summary>
        /// Saved field 0; the port value uses field 1.
        /// </summary>
        [EventFieldSaveableOrScenariesUsable(FieldID = 0, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly int PortId;

        [EventFieldSaveableOrScenariesUsable(FieldID = 1, SpecifySerializationTypeExplicitly = false, SetAsOptional = true)]
        [OptionalField]
        public readonly int PortValue;

        public SetCameraOutputEvent(int portId, int portValue)
        {
            this.PortId = portId;
            this.PortValue = portValue;
        }

        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The port id is format argument 0 and the value argument 1, both printed as plain
            // integers.
            string description = string.Format(Localization.Strings.UnifiedLog.EventDescriptions.SetCameraOutputDescription, this.PortId, this.PortValue);

            return new EventTextDescription(description);
        }
    }
}
