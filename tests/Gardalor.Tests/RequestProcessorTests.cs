using System;
using System.IO;
using System.Linq;
using System.Net;
using Gardalor.ClientServer;
using Gardalor.ClientServer.RemoteClientControl;
using Gardalor.ClientServer.SelfDiagnostics;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.LocalRequests;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using Xunit;

// The tests share the process's config folder (TestConfig) and the program's container and server state: one class
// runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gardalor.Tests
{
	/// <summary>
	/// The program as Program builds it, for the test process: its container (TestConfig.ProgramServices), and a
	/// TestConfig of this server written for the requests that read the config files (server id, settings) and for
	/// the server core (ServerCore), listening on that config's ports.
	/// </summary>
	public sealed class ProgramFixture : IDisposable
	{
		public readonly IServiceLocator Services = TestConfig.ProgramServices;
		public readonly TestConfig Config = new TestConfig(TestConfig.FreePort(), TestConfig.FreePort());
		public readonly ServerCore Core = new ServerCore();
		public readonly string Url;
		public readonly ClientConnectionInfo Client = new ClientConnectionInfo(new IPEndPoint(IPAddress.Loopback, 5000), 1, Guid.NewGuid(), ClientType.Unknown, Guid.Empty);

		public ProgramFixture()
		{
			Core.Construct(Services);
			Core.Start();
			Url = "http://127.0.0.1:" + Config.Port + "/";
		}

		public static AuthInfo Admin => AuthInfo.CreateFromStrings("root", MD5Helper.MD5Hash(TestConfig.AdminPassword));
		public static AuthInfo Operator => AuthInfo.CreateFromStrings("user", MD5Helper.MD5Hash(TestConfig.UserPassword));

		public AuthorizationResult SignIn(AuthInfo login) => Services.GetService<IAuthorizator>().AuthorizeUser(login, Client);

		/// <summary>
		/// The request as ClientConnectionWorker runs it once the licence and the password are through: the processor
		/// from RequestHandlerFactory over the container's IClientSession, given the signed-in user and the server's log,
		/// validated (a refusal is thrown), run and disposed; the reply is left to the client's reader (FramePayloadReader).
		/// </summary>
		public FramePayloadReader Exchange(ServerRequest request)
		{
			var reply = new MemoryStream();
			var context = new StreamRequestContext(Client, reply, new RawFrameSplitter(), new IdentityPayloadCodec(), () => false, NetworkType.Http) { User = SignIn(request.AuthInfo).User };
			var processor = new RequestHandlerFactory(Services.GetService<global::IClientSession>()).ProcessRequest<IServerRequestInfo>(request, context);
			processor.Logger3 = LogHost.GetLogger2("NetworkServer");
			try
			{
				var refusal = processor.ValidateRequest(request);
				if (refusal != null)
					throw refusal;
				processor.ProcessRequest(request);
			}
			finally
			{
				processor.Dispose();
			}
			return new FramePayloadReader(new MemoryStream(reply.ToArray()), new RawFrameSplitter(), new IdentityPayloadCodec());
		}

		public object Answer(ServerRequest request)
		{
			using (var reader = Exchange(request))
				return reader.ReadPayload();
		}

		public void Dispose()
		{
			Core.Stop();
			Config.Dispose();
			// The certificate that the server core bound to the SSL port, where Mono's HttpListener reads it.
			var bound = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".mono", "httplistener", Config.SslPort.ToString());
			File.Delete(bound + ".cer");
			File.Delete(bound + ".pvk");
		}
	}

	[CollectionDefinition("The program")]
	public class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}

	[Collection("The program")]
	public class RequestProcessorTests
	{
		private readonly ProgramFixture _program;

		public RequestProcessorTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void TheReplyWriterWritesWhatTheClientReaderReadsAndReportsAGoneClient()
		{
			var writerFactory = ApplicationHost.CoreServices.GetStreamWriterFactory();
			var splitter = new RawFrameSplitter();
			var reply = new MemoryStream();
			using (var writer = writerFactory.CreateWriter(reply, 5, 0))
			{
				foreach (var payload in new object[] { new ServerResponseOk(), new Box<Guid>(_program.Config.ServerId) })
				{
					var part = splitter.Split(payload)[0];
					var header = HttpHelper.GetPartHeader(part);
					Assert.True(writer.Write(header, 0, header.Length));
					Assert.True(writer.Write(part));
				}
				var raw = new byte[] { 1, 2, 3 };
				var rawHeader = HttpHelper.GetPartHeader(raw.Length);
				Assert.True(writer.Write(rawHeader.Concat(raw).ToArray(), 0, rawHeader.Length + raw.Length));
			}
			using (var reader = new FramePayloadReader(new MemoryStream(reply.ToArray()), splitter, new IdentityPayloadCodec()))
			{
				Assert.IsType<ServerResponseOk>(reader.ReadPayload());
				Assert.Equal(_program.Config.ServerId, ((Box<Guid>)reader.ReadPayload()).Value);
				Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBytes());
				Assert.Null(reader.ReadPayload());
			}

			var gone = new MemoryStream();
			var goneWriter = writerFactory.CreateWriter(gone, 1, 15000);
			gone.Dispose();
			Assert.False(goneWriter.Write(new byte[1], 0, 1));
		}

		[Fact]
		public void EachReplyPartOpensWithTheDelimiterOfTheBoundaryThatTheReplysContentTypeDeclares()
		{
			// A multipart delimiter line is "--" and the boundary (RFC 2046).
			var boundary = HttpHelper.MultipartContentType.Split('=')[1];
			foreach (var header in new[] { HttpHelper.GetPartHeader(3), WebUtilities.GetPartHeader(3) })
				Assert.StartsWith("\r\n--" + boundary + "\r\n", System.Text.Encoding.ASCII.GetString(header));
		}

		[Fact]
		public void APayloadIsReadOnlyWhenItHoldsTypesThatTheMessagesCarry()
		{
			foreach (var splitter in new FrameSplitter[] { new RawFrameSplitter(), new FormatterPayloadCodec() })
			{
				Assert.Equal(0, splitter.GetPieceCount(splitter.Split(new Box<Guid>(_program.Config.ServerId))[0]));
				Assert.Equal(_program.Config.ServerId, ((Box<Guid>)splitter.Assemble(null)).Value);
				var other = splitter.Split(new System.Text.StringBuilder("text"))[0];
				Assert.Throws<System.Runtime.Serialization.SerializationException>(() => splitter.GetPieceCount(other));
			}
		}

		[Fact]
		public void OverHttpTheLicenceRefusesARequestBeforeItsLogin()
		{
			foreach (var login in new[] { ProgramFixture.Admin, AuthInfo.CreateFromStrings("root", "wrong"), AuthInfo.CreateFromStrings("nobody", "x") })
				Assert.Throws<ServerLicenseException>(() => new HttpServerConnection(new GetConfigForConfigureRequest(new ServerUrls(_program.Url), login), null));
			Assert.Throws<ServerLicenseException>(() => new HttpServerConnection(new ServerIsAvailableRequest(new ServerUrls(_program.Url)), null));
		}

		[Fact]
		public void ALocalUrlKnownToHaveAPeerStillGetsTheRequestWhenThereIsNoExternalUrl()
		{
			var peers = new ExpiringKeyService();
			peers.RegisterKey(_program.Url);
			Assert.Throws<ServerLicenseException>(() => new HttpServerConnection(new ServerIsAvailableRequest(new ServerUrls(_program.Url)), peers));
		}

		[Fact]
		public void ABasicAuthWebRequestKeepsTheUserTypeItsHeaderNames()
		{
			var port = TestConfig.FreePort();
			using (var listener = new HttpListener())
			{
				listener.Prefixes.Add($"http://127.0.0.1:{port}/");
				listener.Start();
				var request = WebRequest.CreateHttp($"http://127.0.0.1:{port}/test");
				request.Proxy = null;
				request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("root:pw"));
				request.Headers["UserType"] = "cloud";
				var answer = request.GetResponseAsync();
				// As HttpNetworkServer hands the context on and ClientConnectionWorker reads the request.
				var context = listener.GetContext();
				var session = new NetworkContext(new HttpRequestAdapter(context.Request), new HttpResponseAdapter(context.Response), NetworkType.Http);
				var course = new ServerWorkCourse(session, ClientConnectionWorker.NetworkThreadsMonitor, 0,
					new RequestHandlerFactory(_program.Services.GetService<global::IClientSession>()), new FloodGuard(), () => false);
				var parsed = course.DeserializeRequest(session.Request, session.Response, NetworkType.Http, out var processorInfo, out _, out _);
				context.Response.Close();
				answer.Wait(5000);

				Assert.NotNull(processorInfo);
				Assert.Equal("root", parsed.Credentials.UserName);
				Assert.Equal(UserType.Cloud, parsed.Credentials.UserType);
			}
		}

		[Fact]
		public void TheTestPageForwardsARequestOnlyToAServerOfTheConfiguration()
		{
			// The test page on a relay listener, as ClientConnectionWorker runs it, asked as HttpApiClient asks it to forward to a
			// listener on the port given.
			bool Forwarded(int targetPort)
			{
				var port = TestConfig.FreePort();
				using (var relay = new HttpListener())
				using (var target = new HttpListener())
				{
					relay.Prefixes.Add($"http://127.0.0.1:{port}/");
					target.Prefixes.Add($"http://127.0.0.1:{targetPort}/");
					relay.Start();
					target.Start();
					var reached = target.GetContextAsync().ContinueWith(context => context.Result.Response.Close());
					var request = WebRequest.CreateHttp($"http://127.0.0.1:{port}/test");
					request.Proxy = null;
					request.Headers["targetserverurl"] = $"http://127.0.0.1:{targetPort}";
					request.Headers["targetexternalserverurl"] = "";
					var answer = request.GetResponseAsync();
					var context = relay.GetContext();
					var session = new NetworkContext(new HttpRequestAdapter(context.Request), new HttpResponseAdapter(context.Response), NetworkType.Http);
					var course = new ServerWorkCourse(session, ClientConnectionWorker.NetworkThreadsMonitor, 0,
						new RequestHandlerFactory(_program.Services.GetService<global::IClientSession>()), new FloodGuard(), () => false);
					var parsed = course.DeserializeRequest(session.Request, session.Response, NetworkType.Http, out _, out var holder, out _);
					var processor = new RequestHandlerFactory(_program.Services.GetService<global::IClientSession>()).ProcessRequest<IServerRequestInfo>(parsed, holder);
					var refused = Record.Exception(() => processor.ProcessRequest(parsed)) is RequestProcessorException;
					context.Response.Close();
					Assert.True(answer.ContinueWith(_ => { }).Wait(5000));
					return !refused && reached.Wait(5000);
				}
			}

			Assert.True(Forwarded(TestConfig.ProgramConfig.Port));
			Assert.False(Forwarded(TestConfig.FreePort()));
		}

		[Fact]
		public void ConfigRequestsAnswerTheServersConfigAndTheWholeOneOnlyToWhoMayConfigure()
		{
			var urls = new ServerUrls(_program.Url);
			var forConfigure = (CommonConfig)_program.Answer(new GetConfigForConfigureRequest(urls, ProgramFixture.Admin));
			Assert.Equal(new[] { "root", "user" }, forConfigure.Users.Select(user => user.Name).OrderBy(name => name));
			Assert.Throws<ServerAccessDeniedException>(() => _program.Answer(new GetConfigForConfigureRequest(urls, ProgramFixture.Operator)));
			Assert.Throws<ServerAccessDeniedException>(() => _program.Answer(new GetFullZippedConfigRequest(urls, ProgramFixture.Operator)));

			var programConfig = TestConfig.ProgramConfig;
			var zipped = ConfigZipper.GetUnzippedConfig((byte[])_program.Answer(new GetFullZippedConfigRequest(urls, ProgramFixture.Admin)));
			Assert.Equal(programConfig.Config.Id, zipped.Id);
			var common = (CommonConfig)_program.Answer(new CommonConfigRequest(urls, ProgramFixture.Operator, ClientsConfigPriority.Low));
			Assert.NotNull(common.GetServer(programConfig.ServerId));
			Assert.Equal(programConfig.ServerId, ((Box<Guid>)_program.Answer(new GetStorageIdRequest(urls, ProgramFixture.Operator))).Value);
			Assert.Equal(programConfig.Port, new Uri(((ServerUrls)_program.Answer(new GetStorageUrlRequest(urls, ProgramFixture.Operator))).LocalUrl).Port);
		}

		[Fact]
		public void ServerSettingsAreSavedByWhoMayConfigureAndReadBackWithTheServersState()
		{
			var urls = new ServerUrls(_program.Url);
			var settings = (ServerSettings)_program.Answer(new ServerSettingsRequest(urls, ProgramFixture.Operator));
			settings.MaxArchiveSizeInDays = settings.MaxArchiveSizeInDays + 7;
			Assert.Throws<ServerAccessDeniedException>(() => _program.Answer(new ApplyServerSettingsRequest(urls, settings, ProgramFixture.Operator)));
			Assert.Throws<ServerAccessDeniedException>(() => _program.Answer(new CheckCanConfigureCommand(urls, ProgramFixture.Operator)));

			Assert.Null(_program.Answer(new CheckCanConfigureCommand(urls, ProgramFixture.Admin)));
			Assert.Null(_program.Answer(new ApplyServerSettingsRequest(urls, settings, ProgramFixture.Admin)));
			Assert.Equal(settings.MaxArchiveSizeInDays, ((ServerSettings)_program.Answer(new ServerSettingsRequest(urls, ProgramFixture.Operator))).MaxArchiveSizeInDays);
			Assert.Equal(settings.MaxArchiveSizeInDays, VideoServerFacade.ServerSettings.MaxArchiveSizeInDays);

			var available = (ServerIsAvailableInfo)_program.Answer(new ServerIsAvailableRequest(urls));
			Assert.Equal(_program.Config.ServerId, available.ServerId);
			Assert.False(available.IsActive); // with no licence the server's state is LicenceError
			var clients = (SystemRemoteClientsInfo)_program.Answer(new SystemRemoteClientsInfoRequest(urls, ProgramFixture.Operator));
			Assert.Equal(_program.Config.ServerId, clients.AllServersRemoteClients.Single().ServerId);
		}

		[Fact]
		public void SelfDiagnosticsIssuesOfTheServerAreListedAndForceRemoved()
		{
			var urls = new ServerUrls(_program.Url);
			var registry = (IssueRegistryBase)_program.Services.GetService<ISelfDiagnosticsReporter2>();
			registry.AddIssue(new InternalIssue(IssueCode.ArchiveThinning) { Initiator = "disk Z", Status = IssueStatus.Actual, DateTime = DateTime.UtcNow });
			registry.AddIssue(new InternalIssue(IssueCode.ApplicationHasCrashed) { Initiator = "a client", Status = IssueStatus.Actual, DateTime = DateTime.UtcNow });

			var listed = ((System.Collections.Generic.List<SelfDiagnosticsIssue>)_program.Answer(new SelfDiagnosticsGetIssuesRequest(urls, ProgramFixture.Operator)))
				.Single(issue => issue.Initiator == "disk Z");
			Assert.Equal(IssueCode.ArchiveThinning, listed.SelfDiagnosticsIssueCode);
			Assert.Null(_program.Answer(new SelfDiagnosticsForceRemoveIssueRequest(urls, listed, ProgramFixture.Operator)));
			Assert.DoesNotContain(registry.GetIssues().ToList(), issue => issue.Initiator == "disk Z");
		}

		[Fact]
		public void TheTestRequestStreamsItsChunksAndTheTestCommandAnswersNothing()
		{
			var urls = new ServerUrls(_program.Url);
			using (var reader = _program.Exchange(new TestRequest(urls, ProgramFixture.Operator) { chunkSize = 3, chunksCount = 4 }))
			{
				for (byte chunk = 0; chunk < 4; chunk++)
					Assert.Equal(new[] { chunk, chunk, chunk }, reader.ReadBytes());
				Assert.Null(reader.ReadBytes());
			}
			Assert.Null(_program.Answer(new TestCommand(urls, ProgramFixture.Operator)));
		}

		[Fact]
		public void ARequestThatCameThroughAProxyIsRunOnItselfWhenNoProxyRequestWasSet()
		{
			var urls = new ServerUrls(_program.Url);
			using (var reader = _program.Exchange(new TestRequest(urls, ProgramFixture.Operator) { chunkSize = 2, chunksCount = 1, IsProxy = true }))
			{
				Assert.Equal(new byte[] { 0, 0 }, reader.ReadBytes());
				Assert.Null(reader.ReadBytes());
			}
		}
	}
}
