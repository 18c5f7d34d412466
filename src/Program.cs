using System.Threading;
using Gardalor.Modules;

namespace Gardalor
{
	internal static class Program
	{
		/// <summary>
		/// Starts the server under ApplicationHost and listens on the console; "-exit [code]" ends
		/// the process with that code, so the main thread only waits.
		/// </summary>
		private static int Main(string[] args)
		{
			ApplicationHost.CreateStartup<ServerModule>(new ServerApplicationModule(), new StartupOptions(args)).Start();
			ApplicationHost.ConsoleListener.Start();
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
