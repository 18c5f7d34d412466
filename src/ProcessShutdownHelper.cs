using Gardalor.Util;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

public static class ProcessShutdownHelper
{
	/// <summary>
	/// Forces a garbage collection and attempts to make the finalizer thread finish all the finalizers.
	/// After performing collection, the code waits for all the finalizers to finish, it can also process messages.
	/// </summary>
	public static void CollectAndExit(int exitCode)
	{
		try
		{
			// Collect and wait
			GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

			if (Dispatcher.CurrentDispatcher != null)
			{
				// On the dispatcher's own thread a blocking wait would stop message processing, so
				// the wait runs on a background thread while messages keep being pumped.
				if (Dispatcher.CurrentDispatcher.Thread == Thread.CurrentThread)
				{
					// We are in GUI thread, which we don't want to block
					Thread waitingThread = new Thread(GC.WaitForPendingFinalizers)
					{
						IsBackground = true
					};
					waitingThread.Start();
					// Processing messages
					int maxLoopCount = 500;
					int loopCount = 0;
					while (waitingThread.IsAlive)
					{
						if (loopCount == maxLoopCount)
						{
							// The exception is only logged below; the process still exits in
							// finally.
							throw new Exception("Не удалось дождаться окончания сборки мусора");
						}
						DispatcherHelper.DoEvents();
						Thread.Sleep(20);
						loopCount++;
					}
				}
				else
				{
					// We are in non-GUI thread, wait Ok
					GC.WaitForPendingFinalizers();
				}
			}
			else
			{
				GC.WaitForPendingFinalizers();
			}
		}
		catch (Exception e)
		{
			ErrorLogger.LogException(e, "duyhrt75y5");
		}
		finally
		{
			try
			{
				// An interactive process that is not in debug mode is killed outright,
				// because the code expects it to hang otherwise; in every other case
				// Environment.Exit is used with the exit code.
				if (Environment.UserInteractive && !RuntimeFlags.IsDebugMode) // if process was ran from debugging or otherwise or disposed for some reason
				{
					Process.GetCurrentProcess().Kill(); // kill it or it will hang otherwise
				}
				else
				{
					// in most cases, closeMainUI will be true and the object will be closed anyway
					// however, there may be cases that is not applicable - e.g. ServerApp with GUI on service. so added exit
					Environment.Exit(exitCode);
				}
			}
			catch (Exception) { }
		}
	}
}
