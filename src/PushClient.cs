/*
 * Speaks the client side of the push protocol over a stream. Connect must run first, because every
 * other method uses the stream, reader or writer it sets. SendIdentity writes raw bytes straight
 * to the stream, while the other senders and ReadMessage go through the framed reader and writer
 * sharing one splitter and codec.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Gardalor.ClientServer.Push;
using Gardalor.Config;

public class PushClient
{
    private const byte ProtocolVersion = 2;
    private const byte ProtocolSubVersion = 1;

    private Stream _stream;
    private FramePayloadReader _reader;
    private FramePayloadWriter _writer;

    public bool Connect(string host, int port)
    {
        try
        {
            // Uses IPv4 TCP only; a SocketException yields false, and other exceptions reach the
            // caller.
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            socket.Connect(host, port);
            return Connect(new NetworkStream(socket));
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public bool Connect(Stream stream)
    {
        this._stream = stream;
        var splitter = new RawFrameSplitter();
        var codec = new IdentityPayloadCodec();
        _reader = new FramePayloadReader(_stream, splitter, codec);
        _writer = new FramePayloadWriter(_stream, splitter, codec);
        return true;
    }

    public void SendIdentity(Guid id)
    {
        var header = new byte[] { 0x04, 0x00, 0x00, 0x00, (byte)'p', (byte)'g', (byte)'n', (byte)'t', ProtocolVersion,  0x01 }; //Отсылаем пакет: {4,0,0,0,"pgnt",2,1}
        var protocolId = new Guid("202E3474-4DFE-484D-8EE8-FA1EEB545721");
        // Packet layout is the 10-byte header, then the 16-byte protocol GUID, then the 16-byte
        // caller id, 42 bytes in all.
        var packet = new byte[header.Length + 32];
        header.CopyTo(packet, 0);
        protocolId.ToByteArray().CopyTo(packet, header.Length);
        id.ToByteArray().CopyTo(packet, header.Length + 16);
        _stream.Write(packet, 0, header.Length + 32);
    }

    public bool VerifyHandshake()
    {
        // The cast throws if the next framed message is not a byte array.
        var response = (byte[])ReadMessage();
        var expected = new byte[] { 0x04, 0x03, 0x02, 0x01 };
        // Succeeds only for exactly four bytes equal to 04 03 02 01, in that order.
        if (response.Length != 4)
        {
            return false;
        }

        for (byte i = 0; i < 4; i++)
        {
            if (response[i] != expected[i])
            {
                return false;
            }
        }

        return true;
    }

    public void SetConnectionState(ConnectionState state)
    {
        switch (state)
        {
            case ConnectionState.Init:
                SendMessage("init");
                break;
            case ConnectionState.Push:
                SendMessage("push");
                break;
            default:
                // Only Init and Push map to a message; any other state throws.
                throw new ArgumentException(@"Invalid connection status parameter", "state");
        }
    }

    public void SendCredentials(string login, string password)
    {
        var user = new User { Name = login };
        user.ApplyPassword(password);
        // The whole User object, after ApplyPassword, goes out as one framed message.
        SendMessage(user);
    }

    public void Close()
    {
        // Each part is closed only if it was set, and a SocketException raised while closing is
        // swallowed.
        try
        {
            if (_reader != null)
                _reader.Close();

            if (_writer != null)
                _writer.Close();

            if (_stream != null)
                _stream.Close();
        }
        catch (SocketException) { }
    }

    public object ReadMessage()
    {
        return _reader.ReadPayload();
    }

    public void SendMessage(object message)
    {
        _writer.WritePayload(message);
    }
}
