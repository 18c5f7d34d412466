using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Gardalor.Action_
{
	/// <summary>
	/// Статус загрузки списка пользователей бота.
	/// </summary>
	public enum BotUsersListLoadingStatus
	{
		/// <summary>
		/// LoadingRunning is 0, so a default status reads as still loading.
		/// </summary>
		LoadingRunning,
		SuccessfullLoaded,
		ErrorLoading
	}

	/// <summary>
	/// Делегат выполнения команды канала.
	/// </summary>
	public delegate void ExecuteActionCommandDelegate( Gardalor.RealTimeFrameProviding.ChannelCommand channelCommand );

	/// <summary>
	/// Тип содержимого HTTP-запроса.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum HttpContentType
	{
		/// <summary>
		/// None has no Description because it carries no content type.
		/// </summary>
		None,
		/// <summary>
		/// The Description holds the MIME type string for this value.
		/// </summary>
		[Description( "text/plain" )]
		TextPlain,
		[Description( "application/json" )]
		ApplicationJson,
		[Description( "application/xml" )]
		ApplicationXml
	}

	/// <summary>
	/// Метод HTTP-запроса.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public enum HttpRequestMethod
	{
		/// <summary>
		/// The Descriptions are resource keys, not HTTP method names.
		/// </summary>
		[Description( "Common.Action.HttpRequestAction.Get" )]
		Get,
		[Description( "Common.Action.HttpRequestAction.Post" )]
		Post,
		[Description( "Common.Action.HttpRequestAction.Put" )]
		Put,
		[Description( "Common.Action.HttpRequestAction.Delete" )]
		Delete,
		[Description( "Common.Action.HttpRequestAction.Patch" )]
		Patch
	}

	/// <summary>
	/// Фабрика элементов настройки действий.
	/// </summary>
	public interface IActionSettingsControlFactory : Gardalor.IService
	{
		/// <summary>
		/// Создает элемент настройки для действия.
		/// </summary>
		object CreateSettingsControlFor( IAction action );
	}

	/// <summary>
	/// Действие с интервалом.
	/// </summary>
	public interface IActionWithInterval : IAction
	{
		/// <summary>
		/// Интервал в секундах.
		/// </summary>
		int TimeIntervalSec { get; set; }

		/// <summary>
		/// Текст интервала.
		/// </summary>
		string IntervalText { get; }
	}

	/// <summary>
	/// Действие отправки отчета по расписанию.
	/// </summary>
	public interface ISendScheduledReportAction
	{
		/// <summary>
		/// Идентификатор действия.
		/// </summary>
		Guid ActionId { get; }

		/// <summary>
		/// Создает настройки отчетов для отправки.
		/// </summary>
		IEnumerable<Gardalor.ScheduledReports.IScheduledReportSettingsForSend> CreateReportSettingsForSend();
	}
}
