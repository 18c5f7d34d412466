/*
 * Returns a GUID that persists across runs. The first call reads it from a file named
 * ComputerIdInfo in the given settings folder, or else creates and saves a new one. The result is
 * cached in a static field, so later calls skip the disk. ComputerIdInfo is the serialized holder
 * of that GUID, written and read through BinarySerializer and TransactionalFile.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Gardalor.RemoteControl;

// ReSharper disable once CheckNamespace
public class ComputerIdProvider
{
    #region Private constants
    private const string ComputerIdInfoDownloadName = "ComputerIdInfo";
    #endregion

    #region Private static fields
    /// <summary>
    /// Null until a read or write of the id file succeeds; once set, the settingsStorageFolder
    /// argument of later calls is no longer looked at.
    /// </summary>
    private static Gardalor.RemoteControl.ComputerIdInfo _computerIdInfo;
    #endregion

    #region Public static methods
    public static Guid GetComputerId(string settingsStorageFolder)
    {
        //Access to the variables without synchronization primitives is possible as octet write
        //is atomic and assignment of an object reference is also atomic
        var computerIdInfo = _computerIdInfo;
        if (computerIdInfo != null)
        {
            return computerIdInfo.Id;
        }

        var filename = Path.Combine(settingsStorageFolder, ComputerIdInfoDownloadName);

        Guid id;

        if (TransactionalFile.Exists(filename))
        {
            try
            {
                using (var memoryStream = new MemoryStream(TransactionalFile.Read(filename)))
                {
                    computerIdInfo = BinarySerializer.Unserialize<Gardalor.RemoteControl.ComputerIdInfo>(memoryStream);
                    _computerIdInfo = computerIdInfo;
                    
                    return computerIdInfo.Id;
                }
            }
            catch(Exception error)
            {
                // A file that exists but cannot be read or deserialized is only logged; control
                // falls through and a new id is written over it.
                LogHost.LogException(error, "Failed to download ComputeridInfo");
            }    
        }

        id = Guid.NewGuid();
        LogHost.LogDebugMessage("Create Computer id = " + id);

        computerIdInfo = new Gardalor.RemoteControl.ComputerIdInfo(id);

        try
        {
            using (var memoryStream = new MemoryStream())
            {
                BinarySerializer.Serialize(memoryStream, computerIdInfo);
                TransactionalFile.Write(filename, memoryStream.ToArray());
                // The cache is set only after the write succeeds, so if writing fails the new id
                // is still returned but the next call goes through the read-or-create path again
                // and may produce a different id.
                _computerIdInfo = computerIdInfo;
            }
        }
        catch(Exception error)
        {
            LogHost.LogException(error, "Could not write computeridinfo");
        }
        
        return computerIdInfo.Id;
    }
    #endregion
}


namespace Gardalor.RemoteControl
{
    [Serializable]
    [GardalorSerializable]
    class ComputerIdInfo
    {
        #region Private fields
        private readonly Guid _id;
        #endregion

        #region Public properties
        public Guid Id => _id;
        #endregion

        #region Public methods
        public ComputerIdInfo(Guid id)
        {
            _id = id;
        }
        #endregion
    }
}
