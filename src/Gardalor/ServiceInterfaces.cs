using System;
using System.Collections.Generic;

namespace Gardalor
{
	/// <summary>
	/// Поведение конфигуратора.
	/// </summary>
	public interface IConfiguratorBehaviour : IService
	{
		/// <summary>
		/// Подавлять предупреждения в редакторе настроек канала.
		/// </summary>
		bool SuppressWarningsInChannelSettingsEditor { get; }

		/// <summary>
		/// Отключенные этапы конфигурации.
		/// </summary>
		List<global::Configurator.ConfigStages> DisabledConfigStages { get; }
	}

	/// <summary>
	/// Обработчик запросов определенного типа.
	/// </summary>
	public interface ISpecializingRequestProcessor<in TRequestType> : IDisposable, IRequestProcessor2 where TRequestType : IServerRequestInfo
	{
		/// <summary>
		/// Обрабатывает запрос.
		/// </summary>
		void ProcessRequest( TRequestType request );

		/// <summary>
		/// Проверяет запрос. Возвращает null, если запрос корректен.
		/// </summary>
		Exception ValidateRequest( TRequestType request );
	}
}
