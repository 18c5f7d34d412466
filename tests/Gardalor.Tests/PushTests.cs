using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Gardalor.ClientServer.Push;
using Gardalor.Config;
using Xunit;

namespace Gardalor.Tests
{
	public class PushTests
	{
		[Fact]
		public void PushClientIdentifiesItselfShakesHandsAndExchangesFramedMessages()
		{
			// Outside the server (no pooled buffers without its core services), as a push client runs.
			AppEnvironment.IsSilentMode = true;
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				var client = new PushClient();
				Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
				var serverSide = new PushClient();
				var serverStream = new NetworkStream(listener.AcceptSocket(), true);
				serverSide.Connect(serverStream);

				var id = Guid.NewGuid();
				client.SendIdentity(id);
				var identity = new byte[42];
				for (int read = 0; read < identity.Length;)
					read += serverStream.Read(identity, read, identity.Length - read);
				Assert.Equal(new byte[] { 4, 0, 0, 0, (byte)'p', (byte)'g', (byte)'n', (byte)'t', 2, 1 }, new ArraySegment<byte>(identity, 0, 10));
				Assert.Equal(id.ToByteArray(), new ArraySegment<byte>(identity, 26, 16));

				serverSide.SendMessage(new byte[] { 4, 3, 2, 1 });
				Assert.True(client.VerifyHandshake());

				client.SetConnectionState(ConnectionState.Push);
				Assert.Equal("push", serverSide.ReadMessage());
				client.SendCredentials("operator", "secret");
				var user = (User)serverSide.ReadMessage();
				Assert.Equal("operator", user.Name);
				Assert.NotEqual("secret", user.PassHash);

				serverSide.SendMessage(new byte[] { 4, 3, 2, 0 });
				Assert.False(client.VerifyHandshake());
				Assert.Throws<ArgumentException>(() => client.SetConnectionState((ConnectionState)99));
				client.Close();
				serverSide.Close();
			}
			finally
			{
				listener.Stop();
				AppEnvironment.IsSilentMode = false;
			}
		}

		[Fact]
		public void ConnectingToAClosedPortGivesFalse()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Assert.False(new PushClient().Connect("127.0.0.1", port));
		}
	}
}
