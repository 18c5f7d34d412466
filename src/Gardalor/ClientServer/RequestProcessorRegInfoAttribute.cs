/*
 * Marks a request processor class with the conditions it needs before it may run: configuration,
 * license, matching version and authorization, plus whether it may run while the service is in an
 * incorrect state. Each flag is also exposed through an explicit IChannelStatus property, one
 * status per flag. Code that reads channel statuses can therefore read these flags without knowing
 * this type.
 */
using System;

namespace Gardalor.ClientServer
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    [GardalorSerializable]
    public class RequestProcessorRegInfoAttribute : Attribute, IChannelStatus
    {
        /// <summary>
        /// Configuration is required by default. Every other flag starts false until it is set
        /// where the attribute is applied.
        /// </summary>
        private bool _needConfig = true;
        private bool _needLicense;
        private bool _needSameVersion;
        private bool _canExecuteWhenIncorrectState;
        private bool _needAuth;

        /// <summary>
        /// Необходимо ли наличие лицензии для выполнения обработчика
        /// </summary>
        public bool NeedLicense
        {
            get
            {
                return _needLicense;
            }
            set
            {
                _needLicense = value;
            }
        }

        public bool NeedConfig
        {
            get
            {
                return _needConfig;
            }
            set
            {
                _needConfig = value;
            }
        }

        public bool NeedSameVersion
        {
            get
            {
                return _needSameVersion;
            }
            set
            {
                _needSameVersion = value;
            }
        }

        public bool CanExecuteWhenIncorrectState
        {
            get
            {
                return _canExecuteWhenIncorrectState;
            }
            set
            {
                _canExecuteWhenIncorrectState = value;
            }
        }

        /// <summary>
        /// Unlike the mapped flags, these two are fixed: the attribute always reports itself as
        /// unsupported and always gives the same status text.
        /// </summary>
        bool IChannelStatus.IsSupported
        {
            get { return false; }
        }

        string IChannelStatus.StatusText
        {
            get { return "GardalorRequest"; }
        }

        /// <summary>
        /// Necessary authorization to perform the handler 
        /// </summary>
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
        /// IsActive is the only status property with a setter, and writing it changes NeedAuth.
        /// </summary>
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
