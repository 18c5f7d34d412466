/*
 * Acts like a TcpClient wrapper, except that the connected socket comes from a PushSubsystem
 * instead of the client's own connect. Each option setter records its value in a field and also
 * writes it to the current socket. Connect asks the subsystem for a socket and installs it as the
 * inner client's Client. ApplySettings then replays the recorded values, because the fresh socket
 * carries none of the options set earlier, so options may be set before Connect. Close hands the
 * socket back to the subsystem, while Dispose closes the inner TcpClient directly. Exclusive
 * address use and linger state can be read but not set.
 */
namespace ActiveDirectoryAuthentication {
    using System;
    using System.Net.Sockets;

    public class BufferedTcpClient : GisLogging.ConnectionBase, IDisposable {
        private readonly TcpClient tcpClient;
        /// <summary>
        /// Supplies connected sockets and closes them; the constructor rejects null.
        /// </summary>
        private readonly PushSubsystem pushSubsystem;
        /// <summary>
        /// Each cached option starts at zero or false, or at the inner client's default for buffer
        /// sizes, until its setter runs, and ApplySettings writes these values onto the new socket.
        /// </summary>
        private bool noDelay;
        private int sendTimeout;
        private int sendBufferSize;
        private int receiveTimeout;
        private int receiveBufferSize;

        public int Available() {
            return this.tcpClient.Available;
        }
        public Socket ClientSocket {
            get {
                return this.tcpClient.Client;
            }
            set {
                this.tcpClient.Client = value;
            }
        }

        public bool IsConnected() {
            return this.tcpClient.Connected;
        }
        public bool GetExclusiveAddressUse() {
            return this.tcpClient.ExclusiveAddressUse;
        }
        public LingerOption GetLingerState() {
            return this.tcpClient.LingerState;
        }
        public bool GetNoDelay() {
            return this.tcpClient.NoDelay;
        }
        public void SetNoDelay(bool value) {
            this.noDelay = value;
            this.tcpClient.NoDelay = value;
        }
        public int GetReceiveBufferSize() {
            return this.tcpClient.ReceiveBufferSize;
        }
        public void SetReceiveBufferSize(int value) {
            this.receiveBufferSize = value;
            this.tcpClient.ReceiveBufferSize = value;
        }
        public int GetReceiveTimeout() {
            return this.tcpClient.ReceiveTimeout;
        }
        public void SetReceiveTimeout(int value) {
            this.receiveTimeout = value;
            this.tcpClient.ReceiveTimeout = value;
        }
        public int GetSendBufferSize() {
            return this.tcpClient.SendBufferSize;
        }
        public void SetSendBufferSize(int value) {
            this.sendBufferSize = value;
            this.tcpClient.SendBufferSize = value;
        }
        public int GetSendTimeout() {
            return this.tcpClient.SendTimeout;
        }
        public void SetSendTimeout(int value) {
            this.sendTimeout = value;
            this.tcpClient.SendTimeout = value;
        }
        public BufferedTcpClient(PushSubsystem pushSubsystem) {
            if (pushSubsystem == null)
                throw new ArgumentNullException("pushSubsystem");
            this.pushSubsystem = pushSubsystem;
            this.tcpClient = new TcpClient();
            // Buffer sizes start at the inner client's defaults so that a replay after Connect,
            // with no setter called, writes those defaults back instead of zero. Timeouts stay at
            // 0, which for sockets means no timeout.
            this.receiveBufferSize = this.tcpClient.ReceiveBufferSize;
            this.sendBufferSize = this.tcpClient.SendBufferSize;
        }

        /// <summary>
        /// Only the socket goes to the subsystem for closing; unlike Dispose, the inner TcpClient
        /// object is not closed here.
        /// </summary>
        public void Close() {
            this.pushSubsystem.CloseSocket(this.ClientSocket);
        }

        public void Connect(string host, int port) {
            if (this.pushSubsystem == null)
                throw new SocketException();
            // Installing the subsystem's socket drops the options set on the previous one, which
            // is why ApplySettings must follow.
            this.ClientSocket = this.pushSubsystem.ConnectSocket(host, port);
            this.ApplySettings();
        }

        /// <summary>
        /// Must run after ClientSocket is replaced; run before it, the values would land on the
        /// socket about to be discarded. It replays through the public setters, so each field is
        /// rewritten with its own value and also applied to the new socket.
        /// </summary>
        private void ApplySettings() {
            this.SetNoDelay(this.noDelay);
            this.SetReceiveBufferSize(this.receiveBufferSize);
            this.SetReceiveTimeout(this.receiveTimeout);
            this.SetSendBufferSize(this.sendBufferSize);
            this.SetSendTimeout(this.sendTimeout);
        }

        public NetworkStream GetStream() {
            return this.tcpClient.GetStream();
        }

        public void Dispose() {
            this.tcpClient.Close();
        }
    }
}
