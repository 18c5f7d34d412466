using System;
using System.Net;
using Gardalor.CloudIntegration.PeerToPeer;

/// <summary>
/// The lifecycle is event-driven: Connected, DataReceived, Closed and CloseMessageReceived report
/// state changes.
/// </summary>
public interface IPeerConnection
{
    event EventHandler<PeerMessageEventArgs> Connected;

    /// <summary>
    /// Уведомление о получении данных от удаленного пира
    /// </summary>
    event EventHandler<PeerMessageEventArgs> DataReceived;

    /// <summary>
    /// Closed is separate from CloseMessageReceived, which reports a close message arriving from
    /// the peer.
    /// </summary>
    event EventHandler<PeerClosedEventArgs> Closed;

    /// <summary>
    /// Уведомление о том, что было получено сообщение о закрытии соединения
    /// </summary>
    event EventHandler CloseMessageReceived;

    ICounter PeerState { get; }

    IPEndPoint LocalEndPoint { get; }

    IPEndPoint RemoteEndPoint { get; }
    IPEndPoint RelayEndPoint { get; }

    void Connect(IPEndPoint localEndPoint, IPEndPoint remoteEndPoint);
    void Close(PeerCloseStatusCode statusCode);
    void Send(PeerMessageBase message);
}
