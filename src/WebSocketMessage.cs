/*
 * Immutable WebSocket message holding an id, command type, message code and payload bytes, plus
 * public size constants; TotalLength adds a private 64-byte prefix to the payload length.
 */
using System;
using Gardalor.ClientServer.WebSockets;

public class WebSocketMessage
{
    private const int _PrefixLength = 64;
    public const int TextGuidLength = 36;
    public const int CommandCodeSize = 2;
    public const int MessageCodeSize = 2;
    public const int PayloadLengthSize = 4;
    public const int EmptyPayloadSize = 20;

    private readonly Guid _id;
    private readonly CommandType _command;
    private readonly MessageCode _messageCode;
    private readonly byte[] _data;

    /// <summary>
    /// Uses an empty payload, so PayloadLength is 0 and TotalLength is 64.
    /// </summary>
    public WebSocketMessage(Guid id, CommandType command, MessageCode messageCode) : this(id, command, messageCode, new byte[0])
    {
    }

    public WebSocketMessage(Guid id, CommandType command, MessageCode messageCode, byte[] data)
    {
        _id = id;
        _command = command;
        _messageCode = messageCode;
        // The payload array is kept by reference; a null array makes PayloadLength and TotalLength
        // throw NullReferenceException.
        _data = data;
    }

    public Guid MessageId {
        get { return _id; }
    }
    public CommandType Command {
        get { return _command; }
    }
    public MessageCode Code {
        get { return _messageCode; }
    }
    public int PayloadLength {
        get { return Payload.Length; }
    }
    public static byte[] Preamble { get { return _preamble; } }
    public byte[] Payload {
        get { return _data; }
    }
    /// <summary>
    /// Adds the fixed prefix to the payload size: a 10-byte payload gives 64 + 10 = 74.
    /// </summary>
    public int TotalLength {
        get {
            return _PrefixLength + PayloadLength;
        }
    }
    /// <summary>
    /// One 20-byte array shared by all instances and returned by Preamble.
    /// </summary>
    static readonly byte[] _preamble = new byte[20];
}
