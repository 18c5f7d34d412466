/*
 * Writes the channel GUID-to-number table held by ChannelIdMap to a file in the log directory, but
 * only when the map's version has changed since the previous save. Each entry is the 16 GUID bytes
 * followed by the 2-byte number. IOExceptions are logged rather than thrown.
 */
using System;
using System.IO;

internal class ChannelGuidsPersister
{
    private const string GuidFileName = "guids.blog";

    private int _lastSavedCount;

    public void Save(ChannelIdMap collection)
    {
        var threadSafeCollectionCount = collection.version;
        // Exchange stores the new version and returns the old one in a single step. If version 5
        // was already saved and the map is still at 5, the method returns without writing.
        if (System.Threading.Interlocked.Exchange(ref _lastSavedCount, threadSafeCollectionCount) == threadSafeCollectionCount)
        {
            return;
        }

        try
        {
            // FileMode.Create truncates any existing file, so the file holds only the current
            // table.
            using (var fileStream = new FileStream(Path.Combine(LogHost.LogDirectory, GuidFileName), FileMode.Create, FileAccess.Write))
            using (var binaryWriter = new BinaryWriter(fileStream))
            {
                foreach (var id in collection.GetAllGuids())
                {
                    // The GUID came from the map's own keys, so this returns its existing number.
                    var saveIdTo = collection.GetOrAddId(id);
                    binaryWriter.Write(id.ToByteArray());
                    binaryWriter.Write(BitConverter.GetBytes(saveIdTo));
                }
            }
        }
        catch (IOException exception)
        {
            LogHost.LogException(exception, "Could not save channel identifiers");
        }
    }
}
