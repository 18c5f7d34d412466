using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Gardalor.ClientServer;
using Xunit;
using Xunit.Abstractions;

namespace Gardalor.Tests
{
	public class StartTests
	{
		private readonly ITestOutputHelper _output;

		public StartTests(ITestOutputHelper output)
		{
			_output = output;
		}

		[Fact]
		public void ProgramStartedAsTheReadmeSaysServesItsLicenceRefusalOverHttpAndHttpsAndTheBinaryProtocolAndExitsWithTheCodeGiven()
		{
			if (!OnPath("xvfb-run") || !OnPath("mono"))
			{
				_output.WriteLine("skipped: xvfb-run or mono is not installed");
				return;
			}
			var exe = Exe();

			var started = DateTime.Now.AddSeconds(-1);
			var program = Start(exe, "xvfb-run", $"-a mono \"{exe}\"");
			var log = WaitForSessionLog(exe, started, program);
			if (log == null && program.HasExited && program.ExitCode == 1)
			{
				started = DateTime.Now.AddSeconds(-1);
				program = Start(exe, "xvfb-run", $"-a mono \"{exe}\""); // xvfb-run -a can race with another run for the display number
				log = WaitForSessionLog(exe, started, program);
			}
			try
			{
				WaitUntilServerRuns(log, program, "the program ended before the server ran (a busy port ends it)");
				var core = ReadShared(Path.Combine(log, "ServerCore.log"));
				Assert.Contains("The network server is listening.", core);
				var url = "http://127.0.0.1:" + Regex.Match(core, @"port (\d+),").Groups[1].Value + "/";

				// With no licence key the code's own licence state refuses each request it knows, before any password check.
				Assert.Equal(HttpStatusCode.InternalServerError, Get(url + "test", out var body));
				Assert.Contains("Server licence error", body);
				Assert.Equal(HttpStatusCode.BadRequest, Get(url + "status", out body));
				Assert.Contains("Unknown request", body);
				// The code's client, given the product context and buffer pool of the program's own container.
				Assert.NotNull(TestConfig.ProgramServices);
				var closing = new ClosingQueryRequest(new ServerUrls(url), Guid.NewGuid(), new AuthInfo { UserName = "root", Password = "wrong" });
				Assert.Throws<ServerLicenseException>(() => new HttpServerConnection(closing, null));
				// A request type that no processor serves is answered so.
				var logs = new GetLogsRequest(new ServerUrls(url), AuthInfo.GetDefault(), 1);
				Assert.Throws<ServerRequestProcessorNotFoundException>(() => new HttpServerConnection(logs, null));
				// The SSL port answers as the plain one, under the certificate the start binds to it.
				var ssl = WebRequest.CreateHttp("https://127.0.0.1:" + Regex.Match(core, @"SSL port (\d+),").Groups[1].Value + "/test");
				ssl.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
				Assert.Equal(HttpStatusCode.InternalServerError, Get(ssl, out body));
				Assert.Contains("Server licence error", body);

				program.StandardInput.WriteLine("-exit 3");
				program.StandardInput.Flush();
				Assert.True(program.WaitForExit(30000), "the program did not end after -exit 3");
				Assert.Equal(3, program.ExitCode);
			}
			finally
			{
				if (!program.HasExited)
				{
					program.StandardInput.WriteLine("-exit 1"); // a failed assertion leaves no server behind
					if (!program.WaitForExit(30000))
						program.Kill();
				}
			}
		}

		[Fact]
		public void ProgramStartedAsAServiceUnderMonoServiceAsTheReadmeSaysServesItsLicenceRefusalAndEndsThroughDaemonServiceOnSigterm()
		{
			if (!OnPath("mono-service") || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
			{
				_output.WriteLine("skipped: mono-service or an X display is missing");
				return;
			}
			var exe = Exe();
			int port = TestConfig.FreePort(), sslPort = TestConfig.FreePort();
			var instance = typeof(MacroscopPaths).GetField("_serverInstanceFolderName", BindingFlags.NonPublic | BindingFlags.Static);
			var ownInstance = instance.GetValue(null);
			TestConfig.Write(26, port, sslPort);
			var configs = MacroscopPaths.ServerConfigsRootPath;
			instance.SetValue(null, ownInstance); // the other tests' config stays this test process's own
			var lockFile = Path.Combine(Path.GetTempPath(), "Gardalor-" + Guid.NewGuid() + ".lock");

			var started = DateTime.Now.AddSeconds(-1);
			var service = Start(exe, "mono-service", $"--no-daemon -l:{lockFile} -d:{Path.GetDirectoryName(exe)} Gardalor.exe -service -serverinstance 26");
			try
			{
				var log = WaitForSessionLog(exe, started, service);
				WaitUntilServerRuns(log, service, "the service ended before the server ran");
				Assert.Equal(HttpStatusCode.InternalServerError, Get("http://127.0.0.1:" + port + "/test", out var body));
				Assert.Contains("Server licence error", body);

				Process.Start("kill", "-TERM " + File.ReadAllText(lockFile).Trim()).WaitForExit();
				Assert.True(service.WaitForExit(30000), "the service did not end on SIGTERM");
				var application = ReadShared(Path.Combine(log, "Application.log"));
				Assert.Contains("message = ApplicationDemonStopped", application);
				Assert.Contains("Server released.", application);
			}
			finally
			{
				if (!service.HasExited)
					service.Kill(); // a failed assertion leaves no server behind
				File.Delete(lockFile);
				Directory.Delete(configs, true);
			}
		}

		/// <summary>Waits for the started program's Application.log to say that its server runs.</summary>
		private static void WaitUntilServerRuns(string log, Process program, string ended)
		{
			Assert.NotNull(log);
			var deadline = DateTime.Now.AddSeconds(60);
			while (!ReadShared(Path.Combine(log, "Application.log")).Contains("Server is running") && DateTime.Now < deadline)
			{
				Assert.False(program.HasExited, ended + ": see " + log);
				Thread.Sleep(200);
			}
			Assert.Contains("Server is running", ReadShared(Path.Combine(log, "Application.log")));
		}

		private static string Exe()
		{
			var root = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
			while (!File.Exists(Path.Combine(root, "src", "Gardalor.csproj")))
				root = Path.GetDirectoryName(root);
			return Path.Combine(root, "src", "bin", "Debug", "net48", "Gardalor.exe");
		}

		private static HttpStatusCode Get(string url, out string body) => Get(WebRequest.CreateHttp(url), out body);

		private static HttpStatusCode Get(HttpWebRequest request, out string body)
		{
			request.Proxy = null;
			HttpWebResponse response;
			try { response = (HttpWebResponse)request.GetResponse(); }
			catch (WebException e) when (e.Response != null) { response = (HttpWebResponse)e.Response; }
			using (response)
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				body = reader.ReadToEnd();
				return response.StatusCode;
			}
		}

		private static bool OnPath(string name) =>
			(Environment.GetEnvironmentVariable("PATH") ?? "").Split(':').Any(dir => File.Exists(Path.Combine(dir, name)));

		private static Process Start(string exe, string command, string arguments)
		{
			var info = new ProcessStartInfo(command, arguments)
			{
				UseShellExecute = false,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				WorkingDirectory = Path.GetDirectoryName(exe),
			};
			var process = Process.Start(info);
			process.OutputDataReceived += (s, e) => { };
			process.ErrorDataReceived += (s, e) => { };
			process.BeginOutputReadLine();
			process.BeginErrorReadLine();
			return process;
		}

		/// <summary>The log session folder the program opens (under the common application data
		/// folder, Logs_Gardalor), told from other runs' by the program path its system log names and
		/// the time of its first entry (under Mono a folder's creation time moves as files are added).</summary>
		private static string WaitForSessionLog(string exe, DateTime started, Process program)
		{
			var data = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			var deadline = DateTime.Now.AddSeconds(60);
			while (DateTime.Now < deadline)
			{
				var session = Directory.GetDirectories(data)
					.Select(dir => Path.Combine(dir, "Logs_Gardalor"))
					.Where(Directory.Exists)
					.SelectMany(Directory.GetDirectories)
					.Select(dir => new { dir, system = ReadShared(Path.Combine(dir, "!_System_!.log")) })
					.Where(log => log.system.Contains(Path.GetDirectoryName(exe)))
					.Where(log => DateTime.TryParseExact(Regex.Match(log.system, @"^\[(.{23}) Thread=").Groups[1].Value, "yyyy-MM-dd HH:mm:ss,fff",
						CultureInfo.InvariantCulture, DateTimeStyles.None, out var first) && first >= started)
					.Select(log => log.dir)
					.FirstOrDefault();
				if (session != null || program.HasExited)
					return session;
				Thread.Sleep(200);
			}
			return null;
		}

		private static string ReadShared(string path)
		{
			if (!File.Exists(path))
				return "";
			using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			using (var reader = new StreamReader(stream))
				return reader.ReadToEnd();
		}
	}
}
