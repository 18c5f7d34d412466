using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Gardalor.Action_;
using Gardalor.ClientServer.Push;
using Gardalor.Config;
using Gardalor.ConfigProviding;
using Gardalor.MobilePush;
using Gardalor.RealTimeFrameProviding;
using Xunit;

namespace Gardalor.Tests
{
	// The classes that write a TestConfig share its server instance folder, so they run one at a time.
	[Collection(nameof(TestConfig))]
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
		public void MobilePushActionHandsItsMessageToThePushServerThatTheSettingsName()
		{
			AppEnvironment.IsSilentMode = true;
			using (var pushServer = new PushServer.PushServerStandIn())
			using (var written = new TestConfig(pushServer.Port + 1, pushServer.Port + 2))
			try
			{
				// The program's module registers the push service where the actions take it from.
				new CommonServicesModule().RegisterServices(new ServiceRegistrar(new ContainerBuilder(), LogHost.ApplicationLogger), null);
				var guard = new User { Name = "guard" };
				var action = new MobilePushServiceAction { Message = "Gate closed", Users = { new SelectorUser { UserForPush = guard, IsSelected = true } } };
				ActionDependencyInjector.InjectDependencies(action);
				var channelId = Guid.NewGuid();
				var evt = CoreEvent.CreateChannelEvent(channelId, new StateRefreshEvent(), SystemInitiatorTypes.Empty.GetInitiator(), EventCategories.Infrastructure);
				// A new user's settings keep the push agent off: nothing is sent.
				action.Run(evt);
				var settings = new ServerSettings { PushAgentEnabled = true, PushServerAddress = "127.0.0.1:" + pushServer.Port, PushServerLogin = "gate server", PushServerPassword = "secret" };
				Assert.True(new CycledFileKeeper<ServerSettings>(MacroscopPaths.ServerConfFilePath, null, false, false).TrySaveData(settings));
				action.Message = "Gate opened";
				action.Run(evt);

				for (var i = 0; i < 100 && pushServer.Messages.Count < 3; i++)
					Thread.Sleep(100);
				Thread.Sleep(300);
				var messages = pushServer.Messages;
				Assert.Equal(3, messages.Count);
				Assert.Equal("push", messages[0]);
				Assert.Equal("gate server", ((User)messages[1]).Name);
				var pushed = (MobilePushRunnableMessage)messages[2];
				Assert.Equal("Gate opened", pushed.MessageToSend);
				Assert.Equal(channelId.ToString(), pushed.ChannelId);
				Assert.Equal("guard", pushed.UsersToSend.Single().Name);
			}
			finally
			{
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

		[Fact]
		public void AnAnswerThroughThePushTunnelThatArrivesInTwoPiecesIsReadWhole()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			try
			{
				using (var client = new TcpClient("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port) { ReceiveTimeout = 5000 })
				using (var device = listener.AcceptSocket())
				{
					byte[] body = Encoding.UTF8.GetBytes("камера");
					device.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\n\r\n"));
					device.Send(body, 0, 3, SocketFlags.None);
					var response = new RawHttpResponse(client.GetStream());
					var reading = Task.Run(() => response.ReadResponse());
					Thread.Sleep(300);
					device.Send(body, 3, body.Length - 3, SocketFlags.None);
					Assert.True(reading.Wait(5000));
					Assert.Equal(HttpStatusCode.OK, response.StatusCode);
					Assert.Equal("камера", response.GetBody());
				}
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
