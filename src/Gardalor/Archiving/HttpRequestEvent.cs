using System;
using System.Runtime.InteropServices;
using Gardalor.Events;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Archiving
{
	/// <summary>
	/// Событие HTTP-запроса
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	[EventTreePath("EventTree.Server", "EventTree.Actions")]
	[EventSaveable(EventSaveMode.PerSubsystem, "httprequest", EventGenerationFrequency.Often)]
	[EventLocalizedName("UnifiedLog.HttpRequestEvent")]
	[Guid("E251053D-A054-432F-BE27-CBADE99820C5")]
	public class HttpRequestEvent : RawEvent
	{
		/// <summary>
		/// Возвращает текстовое описание события с использованием переданного конвертера
		/// </summary>
		/// <param name="converter">Конвертер</param>
		/// <returns>Текстовое описание события.</returns>
		public override EventTextDescription GetDescription(IToStringConverter converter)
		{
			// The text is a fixed localized string; the converter and any event data are not used.
			return new EventTextDescription(Localization.Strings.UnifiedLog.EventDescriptions.HttpRequestDescription);
		}
	}
}
