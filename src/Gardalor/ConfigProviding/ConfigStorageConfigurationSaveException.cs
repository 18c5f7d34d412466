using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Вызывается, когда не удалось выгрузить данные о конфигурации в удаленные сервера в режиме высокой доступности
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageConfigurationSaveException : ConfigStorageException
    {
        /// <summary>
        /// FindAndLogExceptionAndThrow maps this to ConfigProviderSaveConfigurationException with
        /// the configuration synchronization error message.
        /// </summary>
        public ConfigStorageConfigurationSaveException()
        { }

        public ConfigStorageConfigurationSaveException(string message)
            : base(message)
        { }

        public ConfigStorageConfigurationSaveException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageConfigurationSaveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
