/*
 * Declares ten event types for the unified log, each deriving from RawEvent and adding no fields,
 * so an instance carries only what RawEvent holds. Attributes alone give each type its identity: a
 * distinct fixed Guid, a localized name key, a save key under EventSaveMode.Save, a two-level tree
 * path and the EventNotUseInScenarios mark. Three types sit under EventTree.User/EventTree.Client,
 * five under EventTree.User/EventTree.Actions and two under EventTree.Server/EventTree.ServerApp.
 * Each GetDescription override ignores its converter and returns a new EventTextDescription
 * wrapping one fixed localized string, so the text never depends on the event instance.
 */
using System;
using Gardalor;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Событие Авторизации.
	/// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventLocalizedName("UnifiedLog.AuthorizationEventName")]
	[EventTreePath("EventTree.User", "EventTree.Client")]
	[System.Runtime.InteropServices.GuidAttribute("16EB3EA8-2B58-1FDC-327B-9C066AAA3123")]
	[EventNotUseInScenarios]
	[EventSaveable(EventSaveMode.Save, "Authorization")]
	public class AuthorizationEvent : RawEvent
	{
		///<inheritdoc/>
        public override Gardalor.Events.EventTextDescription GetDescription( IToStringConverter converter )
		{
            // The converter is not used. A fresh EventTextDescription is built on every call from
            // the authorization string read from Localization.Strings, so any two
            // AuthorizationEvent instances yield the same text.
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.AuthorizationDescription);
		}
	}

    /// <summary>
    /// Перешел в режим мультикартинки
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("C7AE0030-F051-4B75-91D4-377CE04C58DF")]
    [EventSaveable(EventSaveMode.Save, "EnterMultipictureMode")]
    [EventNotUseInScenarios]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.EnterMultipictureModeEventName")]
    [GardalorSerializable]
    public class EnterMultipictureModeEvent : RawEvent
    {
        ///<inheritdoc/>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The description names only the kind of action. Nothing from the instance reaches it,
            // because the class declares no fields.
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.EnterMultipictureModeDescription);
        }
    }

    /// <summary>
    /// Закрыли клиентское приложение
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("6222596E-AA08-41A3-990C-705327C9D8EC")]
    [GardalorSerializable]
    [EventLocalizedName("UnifiedLog.CloseClientEventName")]
    [EventNotUseInScenarios]
    [EventSaveable(EventSaveMode.Save, "closeclient")]
    [EventTreePath("EventTree.User", "EventTree.Client")]
    public class CloseClientEvent : RawEvent
    {
        ///<inheritdoc/>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // CloseClientEvent is saved under the lowercase key "closeclient", unlike the
            // PascalCase keys of the Actions events. Its description is the fixed
            // CloseClientDescription string.
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.CloseClientDescription);
        }
    }

    /// <summary>
    /// Триггер: Открыл окно планов
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("BAF97278-A941-4658-A3E9-9A6577AA5841")]
    [EventLocalizedName("UnifiedLog.EnterPlanWindowEventName")]
    [EventNotUseInScenarios]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.Save, "EnterPlanWindow")]
    public class EnterPlanWindowEvent : RawEvent
    {
        ///<inheritdoc/>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // Returns the fixed plan-window text. The converter argument is part of the RawEvent
            // override signature and is not read.
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.EnterPlanWindowDescription);
        }
    }

    /// <summary>
    /// Перешел в единый журнал
    /// </summary>
    [Serializable]
    [System.Runtime.InteropServices.Guid("D937517A-7385-4B68-9FEB-5F05A9EB4199")]
    [EventNotUseInScenarios]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.EnterUnifiedLogEventName")]
    [EventSaveable(EventSaveMode.Save, "EnterUnifiedLog")]
    [GardalorSerializable]
    public class EnterUnifiedLogEvent : RawEvent
    {
        ///<inheritdoc/>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // This is the description for entering the unified log. Like the other User/Actions
            // events, it takes nothing from the event instance.
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.EnterUnifiedLogDescription);
        }
    }

    /// <summary>
    /// Перелогировался
    /// </summary>
    [Serializable]
    [EventLocalizedName("UnifiedLog.ReLoginEventName")]
    [System.Runtime.InteropServices.Guid("36384331-870D-40DB-AC75-44DAFDECC2BD")]
    [EventNotUseInScenarios]
    [GardalorSerializable]
    [EventTreePath("EventTree.User", "EventTree.Client")]
    [EventSaveable(EventSaveMode.Save, "relogin")]
    public class ReLoginEvent : RawEvent
    {
        ///<inheritdoc/>
        public override EventTextDescription GetDescription(IToStringConverter converter)
        {
            // ReLoginEvent shares the EventTree.User/EventTree.Client path with AuthorizationEvent
            // and CloseClientEvent. Like CloseClientEvent, it uses a lowercase save key,
            // "relogin". Its text is the fixed ReLoginDescription.
            return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.ReLoginDescription);
        }
    }

    /// <summary>
    /// Пользователь переключился в монтажный режим
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.Save, "EnterExpertMode")]
    [EventNotUseInScenarios]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.EnterExpertModeEventName")]
#pragma warning disable 618
    [System.Runtime.InteropServices.GuidAttribute("21EB3EA8-3B58-9FDC-127B-4C066AAA3123")]
#pragma warning restore 618
    public class EnterExpertModeEvent : RawEvent
    {
        ///<inheritdoc/>
        public override Gardalor.Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.EnterExpertModeDescription);
        }
    }
    
    /// <summary>
    /// Пользователь выполнил интерактивный поиск.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.Save, "InteractiveSearch")]
    [EventNotUseInScenarios]
    [EventTreePath("EventTree.User", "EventTree.Actions")]
    [EventLocalizedName("UnifiedLog.InteractiveSearchEventName")]
	[System.Runtime.InteropServices.GuidAttribute("47EB6EA7-2B58-7FDC-997B-6C066AAA3123")]
    public class InteractiveSearchEvent : RawEvent
    {
        ///<inheritdoc/>
        public override Gardalor.Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // The class has no fields, so the description states only that an interactive search
            // happened, with no query or results.
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.InteractiveSearchDescription);
        }
    }

    /// <summary>
    /// Старт сервера.
    /// </summary>
    [EventTreePath("EventTree.Server", "EventTree.ServerApp")]
    [Serializable]
    [System.Runtime.InteropServices.GuidAttribute("94EB3EA8-3B58-7FDC-227B-0C066AAA3123")]
    [EventNotUseInScenarios]
    [GardalorSerializable]
    [EventLocalizedName("UnifiedLog.ServerStartedEventName")]
    [EventSaveable(EventSaveMode.Save, "ServerStarted")]
    public class ServerStartedEvent : RawEvent
    {
        /// <inheritdoc/>
        public override Gardalor.Events.EventTextDescription GetDescription( IToStringConverter converter )
        {
            // This is one of the two events under EventTree.Server/EventTree.ServerApp. Its
            // description is the fixed server-started string and ignores the converter.
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.ServerStartedDescription);
        }
    }

    /// <summary>
    /// Останавливается сервер.
    /// </summary>
    [Serializable]
    [EventTreePath("EventTree.Server", "EventTree.ServerApp")]
    [System.Runtime.InteropServices.GuidAttribute("36EB3EA8-2B58-8FDC-127B-9C066AAA3123")]
    [GardalorSerializable]
    [EventSaveable(EventSaveMode.Save, "ServerStopping")]
    [EventNotUseInScenarios]
    [EventLocalizedName("UnifiedLog.ServerStoppingEventName")]
    public class ServerStoppingEvent : RawEvent
    {
        ///<inheritdoc/>
        public override Gardalor.Events.EventTextDescription GetDescription(IToStringConverter converter)
        {
            // Paired with ServerStartedEvent under the same tree path, this returns the fixed
            // server-stopping string regardless of instance and converter.
            return new Gardalor.Events.EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.ServerStoppingDescription);
        }
    }
}
