using System;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Общие сведения о конфигурационных данных необходимых для запуска ActiveVision Data Server.
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ServerConfigurationInfo
	{
		/// <summary>
		/// Идентификатор инкрементной версии конфигурационных данных.
		/// </summary>
		public readonly Guid RevId;

        /// <summary>
        /// дата выгрузки простых (не из БД) конфигурационных данных
        /// </summary>
        public readonly DateTime TimeStamp;
        /// <summary>
        /// Идентификатор сервера.
        /// </summary>
        public readonly Guid Id;

		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="id">
		/// Идентификатор сервера.
		/// </param>
		/// <param name="revId">
		/// Ревизия, на которую будет инициализирована версия.
		/// </param>
        /// <param name="timeStamp"></param>
        public ServerConfigurationInfo(Guid id, Guid revId, DateTime timeStamp)
		{
            Id = id;
            RevId = revId;
            TimeStamp = timeStamp;
		}
	}
}
