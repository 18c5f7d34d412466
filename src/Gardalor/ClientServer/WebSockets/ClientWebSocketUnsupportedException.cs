using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer.WebSockets
{
    /// <summary>
    /// Ошибка подключения - WebSocket не поддерживается.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ClientWebSocketUnsupportedException : GardalorException
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ClientWebSocketUnsupportedException() { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ClientWebSocketUnsupportedException(string message) : base(message) { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public ClientWebSocketUnsupportedException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Конструктор.
        /// </summary>
        protected ClientWebSocketUnsupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
