using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Cправочник сервиса не сконфигурирован
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerNotConfiguredException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized "not configured" text, so callers pass only the detail; a null
        /// message leaves just the prefix and a trailing space.
        /// </summary>
        public ServerNotConfiguredException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgNotConfigured, message))
        {
        }

        /// <summary>
        /// Passes the message through unchanged, without the localized prefix the single-argument
        /// constructor adds.
        /// </summary>
        public ServerNotConfiguredException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerNotConfiguredException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerNotConfiguredException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Cправочник сервиса сконфигурирован неправильно
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerIncorrectConfigException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized "incorrect config" text; the caller supplies only the specific
        /// detail.
        /// </summary>
        public ServerIncorrectConfigException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgIncorrectConfig, message))
        {
        }

        /// <summary>
        /// Unlike the single-argument form, this keeps the caller's message as is and wraps the
        /// inner cause.
        /// </summary>
        public ServerIncorrectConfigException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerIncorrectConfigException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerIncorrectConfigException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка аутентификации
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerNotAuthentificatedException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized wrong-authentication text to the caller's detail.
        /// </summary>
        public ServerNotAuthentificatedException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgWrongAuthentificate, message))
        {
        }

        /// <summary>
        /// No localized prefix here; the message is stored exactly as given.
        /// </summary>
        public ServerNotAuthentificatedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerNotAuthentificatedException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerNotAuthentificatedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка аутентификации, данные не найдены
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerAuthenticationInfoNotFoundException : ServerRequestException
    {
        /// <summary>
        /// Shares the same localized prefix as ServerAccessDeniedException, so the text alone does
        /// not tell the two apart; check the type.
        /// </summary>
        public ServerAuthenticationInfoNotFoundException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgNotAuthorizated, message))
        {
        }

        /// <summary>
        /// The message is kept verbatim, with no localized prefix.
        /// </summary>
        public ServerAuthenticationInfoNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerAuthenticationInfoNotFoundException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerAuthenticationInfoNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда пользователь заблокирован.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerUserBlockedException : ServerRequestException
    {
        /// <summary>
        /// No localized prefix is added, so the caller's message must be complete and user-readable
        /// on its own.
        /// </summary>
        public ServerUserBlockedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message is kept verbatim and the inner cause is preserved.
        /// </summary>
        public ServerUserBlockedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Needed so the exception can be rebuilt after crossing a serialization boundary; dropping
        /// it breaks deserialization.
        /// </summary>
        protected ServerUserBlockedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка AD аутентификации
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class AdAuthenticationFailedException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized directory-authorization failure text to the detail.
        /// </summary>
        public AdAuthenticationFailedException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgAdAuthorizationFailed, message))
        {
        }

        /// <summary>
        /// The message is stored verbatim, without the localized prefix.
        /// </summary>
        public AdAuthenticationFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.AdAuthenticationFailedException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected AdAuthenticationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context) 
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда пользователю отказано в доступе к какому-либо объекту.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerAccessDeniedException : ServerRequestException
    {
        /// <summary>
        /// Uses the same prefix as ServerAuthenticationInfoNotFoundException; the type, not the
        /// text, distinguishes denial of access to an object.
        /// </summary>
        public ServerAccessDeniedException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgNotAuthorizated, message))
        {
        }

        /// <summary>
        /// The message is kept verbatim and the inner cause is preserved.
        /// </summary>
        public ServerAccessDeniedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected ServerAccessDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда достигнуто заданное максимальное количество подключений.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerConnectionsLimitReachedException : ServerRequestException
    {
        /// <summary>
        /// No prefix is added; the caller's message is shown as is when the connection limit is
        /// reached.
        /// </summary>
        public ServerConnectionsLimitReachedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The message is stored verbatim with its inner cause.
        /// </summary>
        public ServerConnectionsLimitReachedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected ServerConnectionsLimitReachedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда недостаточно лицензий
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerLicenseException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized license error text to the detail.
        /// </summary>
        public ServerLicenseException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgIncorrectLicense, message))
        {
        }

        /// <summary>
        /// The message is kept verbatim and the inner cause is preserved.
        /// </summary>
        public ServerLicenseException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected ServerLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда файлы архива повреждены
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerArchiveFilesCorrupted : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized corrupted-archive text to the detail.
        /// </summary>
        public ServerArchiveFilesCorrupted(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgArchiveFilesCorrupted, message))
        {
        }

        /// <summary>
        /// The message is stored verbatim with its inner cause.
        /// </summary>
        public ServerArchiveFilesCorrupted(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected ServerArchiveFilesCorrupted(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
    
     /// <summary>
    /// Ошибка, возникающая в результате обработки полученных запросов.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerRequestErrorException : ServerRequestException
    {
        /// <summary>
        /// The parameterless form leaves the message to the base class default.
        /// </summary>
        public ServerRequestErrorException()
        {
        }

        /// <summary>
        /// A general request-processing failure; the message is passed through without a prefix.
        /// </summary>
        public ServerRequestErrorException(string message)
            : base(message)
        {
        }

        public ServerRequestErrorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerRequestErrorException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerRequestErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка разворота сетевого диска на сервере
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerRequestNetworkDiskUsedException : ServerRequestException
    {
        /// <summary>
        /// The parameterless form leaves the message to the base class default.
        /// </summary>
        public ServerRequestNetworkDiskUsedException()
        {
        }

        /// <summary>
        /// The message is passed through without a localized prefix.
        /// </summary>
        public ServerRequestNetworkDiskUsedException(string message)
            : base(message)
        {
        }

        public ServerRequestNetworkDiskUsedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerRequestNetworkDiskUsedException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerRequestNetworkDiskUsedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка загрузки планов в CЛК
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerPlansErrorException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the localized corrupted-plans text to the detail.
        /// </summary>
        public ServerPlansErrorException(string message)
            : base(String.Format("{0} {1}", Localization.Strings.Common.MsgPlansCorrupted, message))
        {
        }

        /// <summary>
        /// The message is kept verbatim and the inner cause is preserved.
        /// </summary>
        public ServerPlansErrorException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected ServerPlansErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    //------------------------------------------------------------
    // Исключения, возникающие в http-сервере
    //------------------------------------------------------------

    [Serializable]
    [GardalorSerializable]
    public class CloudRequestException : ServerRequestException
    {
        /// <summary>
        /// Prefixes the shared REST error text, so every error from the HTTP server reads with the
        /// same lead.
        /// </summary>
        public CloudRequestException(string message)
            : base(string.Format("{0} {1}", Localization.Strings.Cloud.RestRequestServer.REST.CommonRestError, message))
        {
        }

        /// <summary>
        /// The message is stored verbatim with its inner cause.
        /// </summary>
        public CloudRequestException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor required to rebuild the exception on the receiving side.
        /// </summary>
        protected CloudRequestException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Not unicast broadcast exception
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ChannelNoUnicastException : ServerRequestException
    {
        /// <summary>
        /// The fixed English lead is not localized, unlike the other prefixed exceptions here.
        /// </summary>
        public ChannelNoUnicastException(string message)
            : base(String.Format("This broadcast is not conducted by Unicust." + " {0}", message))
        {
        }

        public ChannelNoUnicastException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ChannelNoUnicastException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        ///  <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ChannelNoUnicastException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка десериализации
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerRequestDeserializationException : ServerRequestException
    {
        /// <summary>
        /// The parameterless form leaves the message to the base class default.
        /// </summary>
        public ServerRequestDeserializationException()
        {
        }

        public ServerRequestDeserializationException(string message)
            : base(message)
        {
        }

        public ServerRequestDeserializationException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerRequestDeserializationException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerRequestDeserializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Ошибка, возникающая, когда не найден обработчик запроса
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerRequestProcessorNotFoundException : ServerRequestException
    {
        /// <summary>
        /// The parameterless form leaves the message to the base class default.
        /// </summary>
        public ServerRequestProcessorNotFoundException()
        {
        }

        public ServerRequestProcessorNotFoundException(string message)
            : base(message)
        {
        }

        public ServerRequestProcessorNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="T:Gardalor.ClientServer.ServerRequestProcessorNotFoundException"/> 
        /// class with serialized data.
        /// </summary>
        /// <param name="info">
        /// <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception that is 
        /// being thrown.</param>
        /// <param name="context">
        /// <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains 
        /// contextual information about the source or destination.</param>
        protected ServerRequestProcessorNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Raised when the session count limit is exceeded.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerSessionLimitExcessException : ServerRequestException
    {
        /// <summary>
        /// The caller's text is inserted by the localized template's own placeholders rather than
        /// appended; the template must contain {0} for the text to appear.
        /// </summary>
        public ServerSessionLimitExcessException(string message)
            : base(
                String.Format(Localization.Strings.Cloud.RestRequestServer.Config.SessionLimitExcess,
                    message))
        {
        }

        public ServerSessionLimitExcessException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServerSessionLimitExcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    [Serializable]
    [GardalorSerializable]
    public class ServerSessionScheduleExcessException : ServerRequestException
    {
        /// <summary>
        /// The localized template formats the caller's text into a time-period ban message.
        /// </summary>
        public ServerSessionScheduleExcessException(string message)
            : base(
                String.Format(Localization.Strings.Cloud.RestRequestServer.Config.SessionTimePeriodBan,
                    message))
        {
        }

        public ServerSessionScheduleExcessException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServerSessionScheduleExcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// Overload flags for three server subsystems; every flag defaults to false, meaning not
    /// overloaded.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SubSystemStates
    {
        private bool analyseSystemOverload;
        private bool arciveOverload;
        private bool clientServerOverload;

        public bool AnalyseSystemOverload
        {
            get { return analyseSystemOverload; }
            set { analyseSystemOverload = value; }
        }

        public bool ArchiveOverload
        {
            get { return arciveOverload; }
            set { arciveOverload = value; }
        }

        public bool ClientServerOverload
        {
            get { return clientServerOverload; }
            set { clientServerOverload = value; }
        }
    }
}
