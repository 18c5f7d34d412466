/*
 * Returns a persistent Guid per monitor number, with one file per number: monitor 2, for example,
 * uses folder/MonitorIdInfo_2. A static cache keeps only the last pair of id and monitor number.
 * As with the computer id, an unreadable file is logged and replaced by a new id.
 */
using System;
using System.IO;

public class MonitorIdProvider
{
    private const string FileName = "MonitorIdInfo";

    // ReSharper disable once InconsistentNaming
    private static Tuple<Gardalor.RemoteControl.MonitorIdInfo, int> _cachedMonitorIdInfo;

    public static Guid GetMonitorId(string folder, int monitorNumber)
    {
        var curNumber = monitorNumber;
        // Negative monitor numbers have no id and yield Guid.Empty without touching any file.
        if (curNumber < 0)
        {
            return Guid.Empty;
        }

        var monitorIdInfo = _cachedMonitorIdInfo;

        // The cache holds one monitor only. After calls for 0 and then 1, a call for 0 misses the
        // cache and reads its file again.
        if (monitorIdInfo != null && monitorIdInfo.Item2 == curNumber)
        {
            return monitorIdInfo.Item1.Id;
        }

        var path = Path.Combine(folder, $"{FileName}_{curNumber}");

        if (TransactionalFile.Exists(path))
        {
            try
            {
                using (var stream = new MemoryStream(TransactionalFile.Read(path)))
                {
                    monitorIdInfo = new Tuple<Gardalor.RemoteControl.MonitorIdInfo, int>(
                        ObjectSerializer.Unserialize<Gardalor.RemoteControl.MonitorIdInfo>(stream), curNumber);

                    _cachedMonitorIdInfo = monitorIdInfo;
                    return monitorIdInfo.Item1.Id;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, "Не удалось загрузить MonitorIdInfo");
            }
        }

        var id = Guid.NewGuid();
        ErrorLogger.LogDebug($"Create MonitorIdInfo = {id}");
        monitorIdInfo = new Tuple<Gardalor.RemoteControl.MonitorIdInfo, int>(new Gardalor.RemoteControl.MonitorIdInfo(id), curNumber);
        try
        {
            using (var stream = new MemoryStream())
            {
                ObjectSerializer.Serialize(stream, monitorIdInfo.Item1);
                TransactionalFile.Write(path, stream.ToArray());
                // This is set only after a successful write. If writing fails, the fresh id is
                // still returned, but a later call may generate another.
                _cachedMonitorIdInfo = monitorIdInfo;
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "Не удалось записать MonitorIdInfo");
        }

        return monitorIdInfo.Item1.Id;
    }
}
