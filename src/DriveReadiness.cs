using System;
using System.IO;
using System.Threading.Tasks;

public static class DriveReadiness
{
    /// <summary>
    /// 1 minute
    /// </summary>
    private const int _1minuteInMs = 60 * 1000;

    /// <summary>
    /// Checking disk availability.
    /// </summary>
    /// <param name="disk"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    public static bool IsDriveReadyWithTimeout(this DriveInfo disk, int timeoutMs = _1minuteInMs)
    {
        // Reading IsReady can block for a long time on a missing network drive, so it runs on a
        // separate task that can be abandoned.
        var defTask = new Task<bool>(() =>
            {
                try
                {
                    return disk.IsReady;
                }
                catch (Exception e)
                {
                    LogHost.LogException(e, "Error checking disk availability");
                    return false;
                }
            }, 
            TaskCreationOptions.LongRunning);
        try
        {
            defTask.Start();

            // On timeout the task keeps running in the background; its result is simply ignored.
            if (!defTask.Wait(timeoutMs))
                return false;

            return defTask.Result;
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Error starting and waiting for the work of Taimaut Towns.");
            return false;
        }
    }

    /// <summary>
    /// Checking if a hard or network drive is ready
    /// </summary>
    /// <param name="disk"></param>
    /// <param name="timeoutMs"></param>
    /// <returns></returns>
    public static bool IsDriveUsable(this DriveInfo disk, int timeoutMs = _1minuteInMs)
    {
        // Only fixed and network drives are considered; the readiness probe runs only for those
        // types.
        return (disk.DriveType == DriveType.Fixed || disk.DriveType == DriveType.Network) && disk.IsDriveReadyWithTimeout(timeoutMs);
    }

    /// <summary>
    /// Percentage of a value, rounded down to a multiple of 1000
    /// </summary>
    /// <param name="value"></param>
    /// <param name="percent"></param>
    /// <returns></returns>
    public static int ScaleByPercent(int value, int percent)
    {
        // The long cast avoids overflow of value * percent; e.g. 12345 at 50% gives 6172, then
        // 6000.
        return (int)((long)value * percent / 100 / 1000 * 1000);
    }
}
