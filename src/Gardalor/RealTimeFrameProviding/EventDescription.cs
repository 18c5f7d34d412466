using System;
using System.Collections.Generic;

namespace Gardalor.RealTimeFrameProviding
{
	/// <summary>
	/// Describes one event type: identity, storage mode, display name, database name and field
	/// layout.
	/// </summary>
	public class EventDescription
	{
		/// <summary>
		/// Фиксированное число полей, всегда присутствующих в обработанном событии (1 GUID + 3 строки).
		/// </summary>
		public const int InternalFieldsCount = 4;

		public Guid GUID;
		public Type EventType;
		/// <summary>
		/// Safe-часть каждого поля события всегда будет сохранена в архив, Unsafe - только если сохранение включено.
		/// </summary>
		public readonly EventSaveMode SaveMode;

		/// <summary>
		/// Имя события.
		/// </summary>
		public string GUIName;

		/// <summary>
		/// рекомендуемая частота генерации.
		/// </summary>
		public EventGenerationFrequency Frequency;

		/// <summary>
		/// Действия, которые добавляются к событию прокрутки
		/// </summary>
		public IEnumerable<object> ActionsByDefault;

		/// <summary>
		/// Имя поля в БД.
		/// </summary>
		public string DatabaseName;

		/// <summary>
		/// Нужно ли событию использоваться при триггерах
		/// </summary>
		public bool NotUseInScenarios;

		/// <summary>
		/// Авторизовано ли событие со временем жизни(Сохранять в БД и показывать в ЖС)
		/// </summary>
		public bool IsEventWithoutArchive;

		/// <summary>
		/// Имя класса, унаследованного от MEDescription.
		/// </summary>
		public string[] SubClassNames;

		/// <summary>
		/// Сохранять в HQ локальное событие?
		/// </summary>
		public readonly bool EventIsLocal;

		/// <summary>
		/// IID условного поля, определяющего отправителя события. Или Guid.Empty, если такого поля нет.
		/// </summary>
		public List<Guid> EventSourceIds;

		/// <summary>
		/// Field descriptions keyed by int, kept sorted by key so iteration follows key order.
		/// </summary>
		public SortedDictionary<int, EventFieldDescription> FieldsDescription =
			new SortedDictionary<int, EventFieldDescription>();

		/// <summary>
		/// Every value is stored as passed; nothing is checked or copied, so the caller's list and
		/// array stay shared.
		/// </summary>
		public EventDescription(
			Guid id,
            Type eventType,
			EventSaveMode saveMode,
			string guiName,
			string databaseName,
			EventGenerationFrequency frequency,
			IEnumerable<object> actionsByDefault,
			bool notUseInScenarios,
			string[] subClassNames,
			bool eventIsLocal,
			List<Guid> eventSourceIds,
            bool isEventWithoutArchive)
		{
			GUID = id;
			EventType = eventType;
			SaveMode = saveMode;
			GUIName = guiName;
			DatabaseName = databaseName;
			Frequency = frequency;
			ActionsByDefault = actionsByDefault;
			NotUseInScenarios = notUseInScenarios;
			SubClassNames = subClassNames;
			EventIsLocal = eventIsLocal;
			EventSourceIds = eventSourceIds;
            IsEventWithoutArchive = isEventWithoutArchive;
        }
	}
}
