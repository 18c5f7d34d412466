/*
 * Returns a persistent per-machine Guid: first from a static cache, then from a file in the given
 * folder, and otherwise by generating and saving a new one. The cache is filled only after a
 * successful read or write, and it ignores the folder argument.
 */
using System;
using System.IO;

public class ComputerIdProvider
{
    private const string FileName = "ComputerIdInfo";

    // ReSharper disable once InconsistentNaming
    private static Gardalor.RemoteControl.ComputerIdInfo _cachedComputerIdInfo;
    
    public static Guid GetComputerId(string folder)
    {
        var info = _cachedComputerIdInfo;
        // Once cached, this id is returned for any folder passed later.
        if (info != null) return info.Id;

        var path = Path.Combine(folder, FileName);

        if (TransactionalFile.Exists(path))
        {
            try
            {
                using (var stream = new MemoryStream(TransactionalFile.Read(path)))
                {
                    info = ObjectSerializer.Unserialize<Gardalor.RemoteControl.ComputerIdInfo>(stream);
                    _cachedComputerIdInfo = info;
                    return info.Id;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, "Не удалось загрузить ComputerIdInfo");
            }
        }

        var id = Guid.NewGuid();
        ErrorLogger.LogDebug($"Create Computer id = {id}");
        info = new Gardalor.RemoteControl.ComputerIdInfo(id);
        try
        {
            using (var stream = new MemoryStream())
            {
                ObjectSerializer.Serialize(stream, info);
                TransactionalFile.Write(path, stream.ToArray());
                // Caching only after the write succeeds means a failed save lets the next call try
                // to load or create again, while this call still returns the new id.
                _cachedComputerIdInfo = info;
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "Не удалось записать ComputerIdInfo");
        }

        return info.Id;
    }
}
