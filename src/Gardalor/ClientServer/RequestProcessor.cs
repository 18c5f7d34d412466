using System;
using System.IO;
using Gardalor.Config;
using Gardalor.Util;
using Gardalor;
using Gardalor;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Представляет класс, выполняющий обработку запросов клиента.
    /// </summary>
    /// <typeparam name="TRequestType">
    /// Тип запроса.
    /// </typeparam>
    public abstract class RequestProcessor<TRequestType> : IDisposable, ISpecializingRequestProcessor<TRequestType>, IRequestProcessor2, ILogFormatter
        where TRequestType : ServerRequest
    {
        /// <summary>
        /// Устанавливает параметры этого обработчика запросов.
        /// </summary>
        /// <param name="parameters">
        /// Параметры данного обработчика запроса.
        /// </param>
        private void SetParameters(StreamRequestContext parameters)
        {
            ClientData = parameters.GetRequestContext();
            OutputStream = parameters.InputStream;
            Serializer = parameters.Protocol;
            Cipher = parameters.Logger;
            ClosingDelegate = parameters.Format;

            if (parameters.Server != null)
            {
                // When the context carries a server object, it is stored as a proxy request that
                // later replaces whatever request the caller passes in.
                _proxyRequest = (TRequestType) parameters.Server;
            }

            User = parameters.User;
            NetworkType = parameters.GetNetworkType();
            // Runs last so that overrides see every parameter already assigned.
            AfterConstruct();
        }

        /// <summary>
        /// Основной метод запроса.
        /// </summary>
        protected abstract void ProcessRequestInternal(TRequestType request);

        /// <summary>
        /// Логгер
        /// </summary>
        public IMcLogger Logger { get; set; }

        /// <summary>
        /// Данные клиента
        /// </summary>
        public ClientConnectionInfo ClientData { get; private set; }

        /// <summary>
        /// Данные пользователя.
        /// </summary>
        public Gardalor.Config.User User { get; private set; }

        /// <summary>
        /// Возвращает данные для авторизации, соответствующие данному RequestProcessoru
        /// </summary>
        public AuthInfo AuthInfo
        {
            get
            {
                // Throws if parameters were never set, because User stays null until SetParameters
                // runs.
                return User.GetAuthInfo();
            }
        }

        string IRequestProcessor2.ServiceName
        {
            get { return ClientData.RemoteAddress; }
        }

        IMcLogger IRequestProcessor2.Logger3
        {
            get { return Logger; }
            set { Logger = value; }
        }

        /// <summary>
        /// Тип соединения
        /// </summary>
        protected NetworkType NetworkType { get; private set; }

        /// <summary>
        /// Начальные параметры.
        /// </summary>
        protected Stream OutputStream;
        protected FrameSplitter Serializer;
        protected PayloadCodec Cipher;
        protected ReadinessCheck ClosingDelegate;
        protected IValueStorage AntiFlooder;
        private TRequestType _proxyRequest;

        public void Dispose()
        {
            try
            {
                Release();
            }
            catch (Exception ex)
            {
                LoggerExtensions.LogException(this, ex, "Error released resources RequestProcessor.rhaw3o8hwa383.");
            }

            //Что бы в случае ошибки закрывания было понятно почему
            ClosingDelegate = null;
            OutputStream = null;
            ClientData = null;
        }

        /// <summary>
        /// Выполняет обработку запроса.
        /// </summary>
        /// <param name="request">
        /// Обрабатываемый запрос, если задан прокси-запрос, то он игнорируется
        /// </param>
        public void ProcessRequest(TRequestType request)
        {
            // A stored proxy request always wins over the argument, so callers cannot override it.
            ProcessRequestInternal(_proxyRequest ?? request);
        }

        void IRequestProcessor2.ProcessRequest(IServerRequestInfo request)
        {
            // Inactive requests are cast to TRequestType and processed directly; active ones are
            // replaced by the stored proxy request when one was set.
            if (!request.IsActive)
            {
                ProcessRequest((TRequestType) request);
            }
            else
            {
                ProcessRequest(_proxyRequest ?? (TRequestType) request);
            }
        }

        void IRequestProcessor2.SetParameters(IUserHolder parameters)
        {
            SetParameters((StreamRequestContext) parameters);
        }

        Exception IRequestProcessor2.ValidateRequest(IServerRequestInfo request)
        {
            // Uses the same selection rule as ProcessRequest, so validation and processing see the
            // same request object.
            if (!request.IsActive)
            {
                return ValidateRequest((TRequestType) request);
            }
            return ValidateRequest(_proxyRequest ?? (TRequestType) request);
        }

        /// <summary>
        /// Выполняет проверку запроса.
        /// </summary>
        /// <param name="request">
        /// Обрабатываемый запрос.
        /// </param>
        public Exception ValidateRequest(TRequestType request)
        {
            try
            {
                // Any exception thrown by an override is logged and returned rather than thrown,
                // so the caller treats it as a validation failure.
                return _ValidateRequestSafe(request);
            }
            catch (Exception ex)
            {
                LoggerExtensions.LogException(this, ex,
                    "Error in the Validate Request Processing: " + ToString());
                return ex;
            }
        }

        /// <summary>
        /// Валидация без общей обертки, и без вызова абстрактного ProcessRequestInternal via virt ProcessRequest
        /// </summary>
        protected virtual Exception _ValidateRequestSafe(TRequestType request)
        {
            // By default every request passes validation.
            return null;
        }

        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        protected virtual void Release()
        {
        }

        /// <summary>
        /// Вызывается после установки parameters в SetParameters
        /// </summary>
        protected virtual void AfterConstruct()
        {
        }

        protected void CheckAntiFloodWhenIncorrectLoginOrPassword()
        {
            // Does nothing when no anti-flooder was assigned; otherwise it records the client
            // address against the processor type name.
            AntiFlooder?.SetValue(ClientData.RemoteAddress,
                "RequestProcesor " + GetType().Name + " : CheckAntiFloodWhenIncorrectLoginOrPassword"
                );
        }

        public void SetAntiFlooder(IValueStorage antiFlooder)
        {
            AntiFlooder = antiFlooder;
        }

        IMcLogger ILogFormatter.Logger => Logger;
        string ILogFormatter.GetFormattedLogStr(string info)
        {
            // Falls back to the bare text after Dispose, because Dispose clears ClientData.
            if (ClientData == null)
                return info;
            return
                string.Format("Client {0} (code {1})\n{2}",
                              ClientData.EndPointText,
                              ClientData.ContextId,
                              info);
        }
    }
}
