using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    /// <summary>
    /// The server refuses plain HTTP connections. The server side passes the port to retry on over
    /// HTTPS as the message; clients read it back through SslPort.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ServerHttpConnectionsDeniedException : ServerRequestException
    {
        public ServerHttpConnectionsDeniedException(string sslPort)
            : base(sslPort)
        {
        }

        protected ServerHttpConnectionsDeniedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// 0 when the message holds no port number.
        /// </summary>
        public int SslPort
        {
            get
            {
                int port;
                return int.TryParse(Message, out port) ? port : 0;
            }
        }
    }
}
