/*
 * Serializable request and data types for exchanging text messages with remote clients. A
 * SendMessageRequest carries one Message, whose Recipients list holds per-recipient state, and a
 * ConfirmMessageRequest reports receipt by MessageId and ReceiverId. Both derive from
 * MessageExchangeRequest, which hands server addresses, authentication data and the monitor id
 * unchanged to the remote client command base.
 */
using System;
using System.Collections.Generic;
using Gardalor.ClientServer.RemoteClientControl;

namespace Gardalor.ClientServer.Messenger
{
    /// <summary>
    /// Класс запроса на подтверждение принятия сообщения в Messenger
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ConfirmMessageRequest: MessageExchangeRequest
    {
        /// <summary>
        /// Identifies the message being confirmed; the constructor does not set it, so callers fill
        /// it in after construction.
        /// </summary>
        public Guid MessageId { get; set; }
        
        /// <summary>
        /// Id of the party confirming receipt; like MessageId, it is left for the caller to set.
        /// </summary>
        public Guid ReceiverId { get; set; }

        public ConfirmMessageRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid monitorId)
            : base(serverUrls, authInfo, monitorId)
        {
            
        }
    }

    /// <summary>
    /// Класс сообщения в Messenger
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class Message
    {
        public Guid MessageId { get; set; }
        
        public bool IsIncoming { get; set; }
        
        [Obsolete("Устарело 07.11.2019, используй ViewInfo")]
        public GridInfo GridInfo { get; set; }
        public ViewInfo ViewInfo { get; set; }
        
        public Guid SenderId { get; set; }

        public string SenderUserName { get; set; }

        public string SenderIpAddress { get; set; }

        /// <summary>
        /// Each entry keeps its own confirmation flags, so delivery state is tracked per recipient
        /// rather than per message.
        /// </summary>
        public List<Recipient> Recipients { get; set; }
        
        public string Text { get; set; }

        public DateTime DateTimeSent { get; set; }
    }

    /// <summary>
    /// Класс запроса с сообщением из Messenger
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class MessageExchangeRequest : RemoteClientCommandRequest
    {
        /// <summary>
        /// Protected constructor: only subclasses build exchange requests, and it adds no state
        /// beyond what the base stores.
        /// </summary>
        protected MessageExchangeRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid monitorId)
            : base(serverUrls, authInfo, monitorId)
        {
        }

    }

    /// <summary>
    /// Получатель сообщения в Messenger
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class Recipient
    {
        private bool _isConfirmationSended;
        private bool _isConfirmationAlarmed;
        public string Name { get; set; }
        public Guid Id { get; set; }
        public string Ip { get; set; }
        public bool IsConfirmationSended
        {
            get { return _isConfirmationSended; }
            set { _isConfirmationSended = value;}
        }
        public bool IsConfirmationAlarmed
        {
            get { return _isConfirmationAlarmed; }
            set { _isConfirmationAlarmed = value; }
        }
    }
    /// <summary>
    /// Класс запроса с сообщением для Messenger
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class SendMessageRequest: MessageExchangeRequest
    {
        public Message Message { get; set; }

        /// <summary>
        /// The message is stored as given, as a reference; null is not rejected.
        /// </summary>
        public SendMessageRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid monitorId, Message message)
            : base(serverUrls, authInfo, monitorId)
        {
            Message = message;
        }
    }

}
