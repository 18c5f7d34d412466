using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gardalor.Config;
using Gardalor.ConfigProviding;

namespace Gardalor.Tests
{
	/// <summary>
	/// A config of this server as a new user's would be: the common config with its administrator "root" and
	/// an ordinary user "user" (an operators group without the rights to configure), this server in it on the given
	/// ports, its id and its settings, written through the code's CycledFileKeeper to the files that
	/// SingleServerConfigReader reads. They go to the folder of a server instance (MacroscopPaths' ServerInstance_N,
	/// as the program's "-serverinstance N" chooses), so a test's config is seen by no other run; Dispose removes it.
	/// For a try of the start: csharp -r:src/bin/Debug/net48/Gardalor.exe -r:tests/Gardalor.Tests/bin/Debug/net48/Gardalor.Tests.dll
	/// -e 'Gardalor.Tests.TestConfig.Write(28, 28080, 28443);', then start the program with "-serverinstance 28".
	/// </summary>
	public sealed class TestConfig : IDisposable
	{
		public const string AdminPassword = "admin";
		public const string UserPassword = "user";

		public readonly CommonConfig Config;
		public readonly Guid ServerId = Guid.NewGuid();
		public readonly int Port;
		public readonly int SslPort;

		/// <summary>Writes the config for this test process's own server instance.</summary>
		public TestConfig(int port, int sslPort) : this(20000 + System.Diagnostics.Process.GetCurrentProcess().Id, port, sslPort) { }

		private TestConfig(int instance, int port, int sslPort)
		{
			typeof(MacroscopPaths).GetField("_serverInstanceFolderName", BindingFlags.NonPublic | BindingFlags.Static)
				.SetValue(null, "ServerInstance_" + instance);
			Port = port;
			SslPort = sslPort;
			Config = new CommonConfig(MD5Helper.MD5Hash(AdminPassword));
			var operators = new UserGroup { Name = "operators" };
			Config.AddUserGroup(operators);
			var user = new User { Name = "user", Group = operators };
			user.ApplyPassword(UserPassword);
			Config.AddUser(user);
			Config.AddServer(new SecServer { Id = ServerId, Name = Environment.MachineName, ServerNetworkInfo = { Ip = "127.0.0.1", Port = port, SslPort = sslPort } });

			if (!new CycledFileKeeper<CommonConfig>(MacroscopPaths.SingleServerConfFilePath, null, false, false).TrySaveData(Config)
				|| !new CycledFileKeeper<string>(MacroscopPaths.ServerIdFilePath, null, false, true).TrySaveData(ServerId.ToString())
				|| !new CycledFileKeeper<ServerSettings>(MacroscopPaths.ServerConfFilePath, null, false, false).TrySaveData(new ServerSettings()))
			{
				throw new IOException("the config could not be written to " + MacroscopPaths.ServerConfigsRootPath);
			}
		}

		/// <summary>Writes the config of server instance <paramref name="instance"/> and leaves it there.</summary>
		public static void Write(int instance, int port, int sslPort)
		{
			var config = new TestConfig(instance, port, sslPort);
			Console.WriteLine("config of server {0} written to {1}: users {2}", config.ServerId, MacroscopPaths.ServerConfigsRootPath,
				string.Join(", ", config.Config.Users.Select(user => user.Name)));
		}

		/// <summary>
		/// The program's container as Program builds it (the root ServerModule and the modules it names, through
		/// ApplicationHost: the module registration needs an X display), built once per test process over a
		/// TestConfig written before it (and removed after it).
		/// </summary>
		public static IServiceLocator ProgramServices => LazyServices.Value.Item2;

		/// <summary>The config that ProgramServices was built over.</summary>
		public static TestConfig ProgramConfig => LazyServices.Value.Item1;

		private static readonly Lazy<Tuple<TestConfig, IServiceLocator>> LazyServices = new Lazy<Tuple<TestConfig, IServiceLocator>>(() =>
		{
			// Without one, the start's module registration fails and ApplicationHost ends the whole process.
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
				throw new InvalidOperationException("the program's container needs an X display: run the tests under xvfb-run -a");
			using (var config = new TestConfig(FreePort(), FreePort()))
				return Tuple.Create(config, (IServiceLocator)ApplicationHost.BuildServices<Gardalor.Modules.ServerModule>());
		});

		public static int FreePort()
		{
			var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		public void Dispose()
		{
			Directory.Delete(MacroscopPaths.ServerConfigsRootPath, true);
		}
	}
}
