/*
 * Presents a TcpClient through ConnectionBase by forwarding each option getter and setter, plus
 * Connect, GetStream and Close, to one inner client created in the constructor. Option setters
 * write straight to the inner client, so they take effect on its current socket at once. Because
 * the ClientSocket setter can swap that socket, options set before a swap are not carried to the
 * new one here. Close and Dispose make the same call, so either one releases the client.
 */
namespace ActiveDirectoryAuthentication {
    using System;
    using System.Net.Sockets;

    public class TcpClientAdapter : GisLogging.ConnectionBase, IDisposable {
        private readonly TcpClient tcpClient;

        public int Available() {
            return this.tcpClient.Available;
        }
        /// <summary>
        /// After a replacement, later option calls and GetStream act on the new socket.
        /// </summary>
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
        public void SetExclusiveAddressUse(bool value) {
            this.tcpClient.ExclusiveAddressUse = value;
        }
        public LingerOption GetLingerState() {
            return this.tcpClient.LingerState;
        }
        public void SetLingerState(LingerOption value) {
            this.tcpClient.LingerState = value;
        }
        public bool GetNoDelay() {
            return this.tcpClient.NoDelay;
        }
        public void SetNoDelay(bool value) {
            this.tcpClient.NoDelay = value;
        }
        public int GetReceiveBufferSize() {
            return this.tcpClient.ReceiveBufferSize;
        }
        public void SetReceiveBufferSize(int value) {
            this.tcpClient.ReceiveBufferSize = value;
        }
        public int GetReceiveTimeout() {
            return this.tcpClient.ReceiveTimeout;
        }
        public void SetReceiveTimeout(int value) {
            this.tcpClient.ReceiveTimeout = value;
        }
        public int GetSendBufferSize() {
            return this.tcpClient.SendBufferSize;
        }
        public void SetSendBufferSize(int value) {
            this.tcpClient.SendBufferSize = value;
        }
        public int GetSendTimeout() {
            return this.tcpClient.SendTimeout;
        }
        public void SetSendTimeout(int value) {
            this.tcpClient.SendTimeout = value;
        }
        public TcpClientAdapter() {
            this.tcpClient = new TcpClient();
        }

        /// <summary>
        /// TcpClient accepts only InterNetwork or InterNetworkV6 here and throws ArgumentException
        /// for other families.
        /// </summary>
        public TcpClientAdapter(AddressFamily family) {
            this.tcpClient = new TcpClient(family);
        }

        public void Close() {
            this.tcpClient.Close();
        }

        public void Connect(string host, int port) {
            this.tcpClient.Connect(host, port);
        }

        /// <summary>
        /// TcpClient.GetStream throws InvalidOperationException when the client is not connected.
        /// </summary>
        public NetworkStream GetStream() {
            return this.tcpClient.GetStream();
        }

        /// <summary>
        /// Does exactly what Close does.
        /// </summary>
        public void Dispose() {
            this.tcpClient.Close();
        }
    }
}
