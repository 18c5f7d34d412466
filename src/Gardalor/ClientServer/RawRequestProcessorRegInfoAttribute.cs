using System;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// Регистрирующий атрибут для обработчиков запросов
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    [AttributeUsage(
        AttributeTargets.Class,
        Inherited = false)]
    public class RawRequestProcessorRegInfoAttribute : Attribute, IChannelStatus
    {
        /// <summary>
        /// Необходим ли для выполнения обработчика аутентификации 
        /// </summary>
        private bool _needAuth;

        /// <summary>
        /// Тип класса обработчика запросов
        /// </summary>
        private Type _requestProcessorType;

        /// <summary>
        /// Returned as the IChannelStatus status text.
        /// </summary>
        private string _requestName;

        public bool NeedAuth
        {
            get
            {
                return _needAuth;
            }
            set
            {
                _needAuth = value;
            }
        }

        /// <summary>
        /// I need to handle the CheckConfig request,
        /// even if the service configuration is not proper.
        /// </summary>
        public bool NeedConfig
        {
            get
            {
                return false;
            }
        }

        public bool NeedSameVersion
        {
            get
            {
                return false;
            }
        }

        public bool CanExecuteWhenIncorrectState
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Необходимо ли наличие лицензии для выполнения обработчика
        /// </summary>
        public bool NeedLicense { get; set; } = true;
        
        /// <summary>
        /// Тип класса обработчика запросов
        /// </summary>
        public Type RequestProcessorType
        {
            get
            {
                return _requestProcessorType;
            }
            set
            {
                _requestProcessorType = value;
            }
        }

        public string RequestName
        {
            get
            {
                return _requestName;
            }
            set
            {
                _requestName = value;
            }
        }

        string IChannelStatus.StatusText
        {
            get { return RequestName; }
        }

        bool IChannelStatus.IsSupported
        {
            // Always reported as supported, while the regular attribute reports false.
            get { return true; }
        }

        bool IChannelStatus.IsActive
        {
            get { return NeedAuth; }
            set { NeedAuth = value; }
        }

        bool IChannelStatus.IsConnected
        {
            get { return NeedLicense; }
        }

        bool IChannelStatus.IsRecording
        {
            get { return NeedConfig; }
        }

        bool IChannelStatus.IsPaused
        {
            get { return NeedSameVersion; }
        }

        bool IChannelStatus.IsReady
        {
            get { return CanExecuteWhenIncorrectState; }
        }
    }
}
