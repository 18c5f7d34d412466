/*
 * FindAndLogExceptionAndThrow reports this type as ConfigProviderNoRigthsToConfigureException with
 * the localized UserHasNoRights text. The message passed to these forwarding constructors
 * therefore never reaches the user through that path.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Вызывается, в случае, если у пользователя нет прав "Система» - «Конфигурирование сервера» - «Изменение"
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfigStorageNoRigthsToConfigureException : ConfigStorageException
    {
        public ConfigStorageNoRigthsToConfigureException()
        { }

        public ConfigStorageNoRigthsToConfigureException(string message)
            : base(message)
        { }

        public ConfigStorageNoRigthsToConfigureException(string message, Exception inner)
            : base(message, inner)
        { }

        protected ConfigStorageNoRigthsToConfigureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
