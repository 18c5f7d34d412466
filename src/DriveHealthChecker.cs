/*
 * Reduces a server's per-drive SMART results to one nullable verdict: false, true, or null when
 * unknown.
 */
using Gardalor.ClientServer;
using Gardalor.Util;

public static class DriveHealthChecker
{
  public static bool? GetDrivesHealth(ServerInfo serverInfo)
  {
    if (serverInfo.HardDrivesSMART == null)
      return null;

    bool allNotNull = true;

    foreach (var smartInfo in serverInfo.HardDrivesSMART)
    {
      var isDriveCorrect = smartInfo.IsDriveCorrect;
      if (isDriveCorrect == null)
        allNotNull = false;

      // A definite failure returns false at once, even after drives whose state was unknown.
      if (isDriveCorrect != null && !isDriveCorrect.Value)
        return false;
    }

    return allNotNull ? true : (bool?)null;
  }
}
