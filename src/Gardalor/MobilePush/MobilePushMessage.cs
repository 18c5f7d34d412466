using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.MobilePush
{
    /// <summary>
    /// Сообщение пуш-сервера
    /// </summary>
    [GardalorSerializable, System.Serializable]
    public abstract class MobilePushMessage
    {

        private string _initiatorName;

        /// <summary>
        /// Имя пользователя инцитатора
        /// </summary>
        public string InitiatorName
        {
            get { return _initiatorName; }
            set { _initiatorName = value; }
        }

        private string _channelId;

        /// <summary>
        /// Иденификатор камеры
        /// </summary>
        public string ChannelId
        {
            get { return _channelId; }
            set { _channelId = value; }
        }

        private string _serverId;

        /// <summary>
        /// Идентификатор сервера
        /// </summary>
        public string ServerId
        {
            get { return _serverId; }
            set { _serverId = value; }
        }

        private string _eventType;

        /// <summary>
        /// Тип события
        /// </summary>
        public string EventType
        {
            get { return _eventType; }
            set { _eventType = value; }
        }

        private string _channelName;

        /// <summary>
        /// Имя камеры
        /// </summary>
        public string ChannelName
        {
            get { return _channelName; }
            set { _channelName = value; }
        }
    
        private DateTime _dateTime;

        /// <summary>
        /// Время события
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        private string _messageToSend;

        /// <summary>
        /// Сообщение для отправки
        /// </summary>
        public string MessageToSend
        {
            get { return _messageToSend; }
            set { _messageToSend = value; }
        }

        private List<User> _usersToSend;

        /// <summary>
        /// Список учетных записей, которым нужно отправить событие. Если null - отправить всем
        /// </summary>
        public List<User> UsersToSend
        {
            get { return _usersToSend; }
            set { _usersToSend = value; }
        }
    }
}
