using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.Util;
using Localization;
using Task = System.Threading.Tasks.Task;

public static class ProcessExitHelper
{
    /// <summary>
    /// Forces a full collection and waits for finalizers before ending the process, so finalizer
    /// work gets a chance to run first. Any failure while waiting is logged and the process still
    /// exits from the finally block.
    /// </summary>
    public static void ForceGarbageCollectAndExit(int exitCode)
    {
        try
        {
            System.GC.Collect(System.GC.MaxGeneration, GCCollectionMode.Forced);
            if (Dispatcher.CurrentDispatcher == null)
                GC.WaitForPendingFinalizers();
            else if (Dispatcher.CurrentDispatcher.Thread == Thread.CurrentThread)
            {
                var finalizerThread = new Thread(GC.WaitForPendingFinalizers);
                finalizerThread.IsBackground = true;
                finalizerThread.Start();
                int attempts = 0;

                while (finalizerThread.IsAlive)
                {
                    if (attempts == 500)
                        throw new Exception("Не удалось дождаться окончания сборки мусора");
                    DispatcherHelper.DoEvents();
                    Thread.Sleep(20);
                    attempts++;
                }
            }
            else
                GC.WaitForPendingFinalizers();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "duyhrt75y5");
        }
        finally
        {
            try
            {
                // Interactive runs that are not in debug mode kill the process outright. Other
                // runs go through Environment.Exit with the given code. Exceptions from either
                // path are swallowed so this method never throws.
                if (Environment.UserInteractive && !RuntimeFlags.IsDebugMode)
                    Process.GetCurrentProcess().Kill();
                else
                    Environment.Exit(exitCode);
            }
            catch (Exception)
            {
            }
        }
    }
}
