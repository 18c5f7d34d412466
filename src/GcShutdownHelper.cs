/*
 * Forces a full garbage collection, waits for pending finalizers, and then ends the process.
 * Interactive runs outside smoke tests kill the process; other runs exit with the given code.
 */
using System;
using System.Threading;
using System.Windows.Threading;

public static class GcShutdownHelper
{
    public static void CollectGarbageAndExit(int exitCode)
    {
        try
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);
            if (Dispatcher.CurrentDispatcher == null)
            {
                GC.WaitForPendingFinalizers();
            }
            else if (Dispatcher.CurrentDispatcher.Thread == Thread.CurrentThread)
            {
                // On the dispatcher's own thread, the finalizer wait runs on a background thread
                // while this thread keeps pumping messages.
                var thread = new Thread(GC.WaitForPendingFinalizers)
                {
                    IsBackground = true,
                };
                thread.Start();

                var count = 0;
                while (thread.IsAlive)
                {
                    // The count only covers the 20 ms sleeps; time spent in DoEvents adds to the
                    // real wait.
                    if (count == 500) // 10 seconds
                    {
                        throw new Exception("Failed to wait for the end of the garbage collection");
                    }

                    Gardalor.Util.DispatcherHelper.DoEvents();
                    Thread.Sleep(20);
                    count++;
                }
            }
            else
            {
                GC.WaitForPendingFinalizers();
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and control still reaches the finally block, so the process ends
            // either way.
            LogHost.LogException(ex, "duyhrt75y5");
        }
        finally
        {
            // Errors thrown while terminating are swallowed.
            try
            {
                if (Environment.UserInteractive && !SmokeTests.IsEnabled)
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                else
                    Environment.Exit(exitCode);
            }
            catch (Exception)
            { }
        }
    }
}
