using System.Linq;
using System.Threading;
using Gardalor.Modules;

namespace Gardalor
{
	internal static class Program
	{
		/// <summary>
		/// Starts the server under ApplicationHost and listens on the console; "-exit [code]" ends
		/// the process with that code, so the main thread only waits. With "-service" the server runs
		/// as the service DaemonService hosts (under mono-service here).
		/// </summary>
		private static int Main(string[] args)
		{
			IApplicationModule module = new ServerApplicationModule();
			if (args.Contains("-service"))
				module = new DaemonService(module, new ServiceSettings(ProductNames.ServerName));
			ApplicationHost.CreateStartup<ServerModule>(module, new StartupOptions(args)).Start();
			ApplicationHost.ConsoleListener.Start();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
