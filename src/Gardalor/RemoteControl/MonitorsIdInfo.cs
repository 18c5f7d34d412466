/*
 * Returns a persistent GUID for a numbered monitor, stored in the settings folder as a file named
 * MonitorIdInfo_ followed by the number, for example MonitorIdInfo_2 for monitor 2. It follows the
 * same read-or-create sequence as the computer id: use the static cache, else deserialize the
 * file, else generate, serialize and write a new id. MonitorIdInfo is the serialized holder of the
 * GUID.
 */
using System;
using System.IO;
using Gardalor.RemoteControl;
using System.Runtime.CompilerServices;

// ReSharper disable once CheckNamespace
public class MonitorIdProvider
{

#region Private constants
    private const string MonitorIdInfoDownloadName = "MonitorIdInfo";
    #endregion
    #region Private static fields
    /// <summary>
    /// Caches a single pair of id and monitor number, not one per monitor; calls for monitors 0, 1,
    /// 0 in turn miss the cache each time and read the file again.
    /// </summary>
    private static Tuple<MonitorIdInfo, int> _mnitorIdInfoSettings;
    #endregion

    #region Public static methods
    public static Guid GetMonitorId(string settingsStorageFolder, int monitorNumber)
    {
        var currentMonitornumber = monitorNumber;
        // Negative monitor numbers return Guid.Empty without touching the disk or the cache.
        if (currentMonitornumber < 0)
        {
            return Guid.Empty;
        }

        //Access to the variables without synchronization primitives is possible as octet write
        //is atomic and assignment of an object reference is also atomic
        var monitorIdInfoSettings = _mnitorIdInfoSettings;
        if (monitorIdInfoSettings != null && monitorIdInfoSettings.Item2 == currentMonitornumber)
        {
            return monitorIdInfoSettings.Item1.Id;
        }

        
        var filename = Path.Combine(settingsStorageFolder,
            MonitorIdInfoDownloadName + "_" + currentMonitornumber);

        Guid id;

        if (TransactionalFile.Exists(filename))
        {
            try
            {
                using (var memoryStream = new MemoryStream(TransactionalFile.Read(filename)))
                {
                    monitorIdInfoSettings = new Tuple<MonitorIdInfo, int>(BinarySerializer.Unserialize<MonitorIdInfo>(memoryStream), currentMonitornumber);
                    _mnitorIdInfoSettings = monitorIdInfoSettings;

                    return monitorIdInfoSettings.Item1.Id;
                }
            }
            catch(Exception error)
            {
                // An unreadable file is only logged, and a new id is then generated and written
                // over it.
                LogHost.LogException(error, "Failed to download MonitoridInfo");
            }    
        }

        id = Guid.NewGuid();
        LogHost.LogDebugMessage("Create MonitorIdInfo = " + id);

        monitorIdInfoSettings = new Tuple<MonitorIdInfo, int>(new MonitorIdInfo(id), currentMonitornumber);

        try
        {
            using (var memoryStream = new MemoryStream())
            {
                BinarySerializer.Serialize(memoryStream, monitorIdInfoSettings.Item1);
                TransactionalFile.Write(filename, memoryStream.ToArray());
                // Cached only after a successful write; on failure the generated id is returned
                // but not remembered, so the next call may create another.
                _mnitorIdInfoSettings = monitorIdInfoSettings;
            }
        }
        catch(Exception error)
        {
            LogHost.LogException(error, "Failed to record MonitoridInfo");
        }

        return monitorIdInfoSettings.Item1.Id;
    }
    #endregion
}

namespace Gardalor.RemoteControl
{
    [Serializable]
    [GardalorSerializable]
    class MonitorIdInfo
    {
        #region Private fields
        private readonly Guid _id;
        #endregion

        #region Public properties
        public Guid Id => _id;
        #endregion

        #region Public methods
        public MonitorIdInfo(Guid id)
        {
            _id = id;
        }
        #endregion
    }
}
