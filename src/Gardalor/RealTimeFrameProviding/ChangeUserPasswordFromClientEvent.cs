/*
 * Declares the raw event for a password change made from a client, with attributes that control
 * how it is saved, where it sits in the event tree, its localized name and its exclusion from
 * scenarios.
 */
using System;
using System.Runtime.InteropServices;
using Localization;

namespace Gardalor.RealTimeFrameProviding
{ 
	/// <summary>
	/// Событие изменения пароля.
	/// </summary>
    [Serializable]
    [GardalorSerializable]
	[EventSaveable(EventSaveMode.All, "changeuserpassword", EventGenerationFrequency.Massive)]
	[EventTreePath("EventTree.User", "EventTree.Client")]
    [Guid("6222596E-AA08-41A3-990C-705327CCCCEC")]
    [EventLocalizedName("UnifiedLog.ChangeUserPasswordFromClientEvent")]
    [EventNotUseInScenarios]
    public class ChangeUserPasswordFromClientEvent : RawEvent
    {
        /// <inheritdoc />
        public override Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The description is the same fixed localized string for every instance and is built
            // from no event data.
            return new Events.EventTextDescription(Strings.UnifiedLog.EventDescriptions.ChangeUserPasswordFromClient);
        }
    }
}
