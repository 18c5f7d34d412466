/*
 * Client side of the push connection. Connect opens a TCP stream and builds a MessageReader and a
 * MessageWriter that share it, one serializer and one transform. Connect must come first, because
 * every other method except Close uses the stream or the helpers it sets and otherwise throws
 * NullReferenceException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Gardalor.ClientServer.Push;
using Gardalor.Config;

public class PushClient
{
	private const byte PUSHSERVERSTATUS_OFFLINE = 2;
	private const byte PUSHSERVERSTATUS_ONLINE = 1;

	private Stream m_stream;
	private MessageReader m_recvHelper;
	private MessageWriter m_sendHelper;

	public bool Connect(string ipGlobal, int port)
	{
		try
		{
			var tcp = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

			tcp.Connect(ipGlobal, port);
			// Only SocketException becomes false; any other failure propagates.
			return Connect(new NetworkStream(tcp));
		}
		catch (SocketException)
		{
			return false;
		}
	}

	public bool Connect(Stream stream)
	{
		m_stream = stream;

		var serializer = new RealTimeFrameSerializer();
		var transform = new IdentityBufferTransform();

		m_recvHelper = new MessageReader(m_stream, serializer, transform);
		m_sendHelper = new MessageWriter(m_stream, serializer, transform);

		return true;
	}

	public void SendHandshake(Guid clientId)
	{
		// Written straight to the stream without going through MessageWriter, so no part header
		// precedes it. It holds 10 fixed bytes, the 16 bytes of the constant Guid, then the 16
		// bytes of clientId, 42 bytes in all.
		byte[] cmd = { 0x04, 0x00, 0x00, 0x00, 0x70, 0x67, 0x6E, 0x74, 0x02, 0x01 };
		Guid guid = new Guid("202E3474-4DFE-484D-8EE8-FA1EEB545721");

		byte[] send = new byte[cmd.Length + 32];

		cmd.CopyTo(send, 0);
		guid.ToByteArray().CopyTo(send, cmd.Length);
		clientId.ToByteArray().CopyTo(send, cmd.Length + 16);

		m_stream.Write(send, 0, cmd.Length + 32);
	}

	public bool VerifyServerReply()
	{
		// The explicit cast throws InvalidCastException when the reply is not a byte array; the
		// result is true only for exactly the four bytes listed below.
		byte[] data = (byte[])ReadMessage();
		byte[] testConfirm = { 0x04, 0x03, 0x02, 0x01 };

		if (data == null || data.Length != 4)
		{
			return false;
		}
		for (int i = 0; i < 4; ++i)
		{
			if (data[i] != testConfirm[i])
			{
				return false;
			}
		}
		return true;
	}

	public void SendState(ConnectionState state)
	{
		// Only Init and Push are sent, as strings through the serializer; any other state throws.
		switch (state)
		{
			case ConnectionState.Init:
				SendMessage("init");
				break;
			case ConnectionState.Push:
				SendMessage("push");
				break;
			default:
				throw new System.ArgumentException("Недопустимое значение параметра состояния соединения", "state");
		}
	}

	public void SendLogin(string login, string password)
	{
		User user = new User {Name = login};
		user.ApplyPassword(password);
		SendMessage(user);
	}

	public void Close()
	{
		// The reader closes the stream and the writer disposes it, so the final Close repeats that
		// on a closed stream; only SocketException is swallowed.
		try
		{
			if (m_recvHelper != null)
			{
				m_recvHelper.Close();
			}
			if (m_sendHelper != null)
			{
				m_sendHelper.Close();
			}
			if (m_stream != null)
			{
				m_stream.Close();
			}
		}
		catch (SocketException)
		{
		}
	}

	public object ReadMessage()
	{
		return m_recvHelper.ReadMessage();
	}

	public void SendMessage(object data)
	{
		m_sendHelper.WriteMessage(data);
	}
}
