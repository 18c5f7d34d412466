/*
 * Opens an MCM archive file, reads its header into ArchiveInfo and builds a cipher from it, then
 * loads per-channel link lists for fast seeking and per-channel recording fragments. After that it
 * answers position searches, frame reads, and watermark, time zone and key checks. Each operation
 * opens its own short-lived read-only FileStream, so no handle stays open between calls. Shared
 * state between calls is the cipher, the link and fragment dictionaries, and a cache of the last
 * video frames, which sequential reads reuse and seeks clear. Constructor failures are logged and
 * rethrown wrapped, while the other methods log errors and return null, false or an empty result.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Gardalor.Archiving.MCM;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Archiving;

/// <summary>
/// MCM файл.
/// </summary>
public class McmArchiveReader : ArchiveReaderBase, IDisposable, IArchiveReader, IConnectionHandle
{
    /// <summary>
    /// Builds a new dictionary keyed by channel id, wrapping each fragment list in a
    /// ReadOnlyCollection view rather than copying it.
    /// </summary>
    public Dictionary<Guid, ReadOnlyCollection<TimeRange>> FragmentsByChannel()
    {
        return
            RecordFragments.ToDictionary(fragment => fragment.Key,
                fragment => new ReadOnlyCollection<TimeRange>(fragment.Value));
    }

    /// <summary>
    /// Путь к файлу.
    /// </summary>
    private readonly string _filePath;

    /// <summary>
    /// Возвращает файловый поток, который нужно использовать.
    /// </summary>
    /// <returns></returns>
    private FileStream OpenFileStream()
    {
        // A new stream is returned on every call and the caller disposes it; FileShare.ReadWrite
        // lets the file be opened even while another handle has it open for writing.
        return new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
    }
    
    /// <summary>
    /// Используемое видео.
    /// </summary>
    private RawFrameWrapper[] _videoFrames;
    /// <summary>
    /// Created in the constructor from the header's encryption mode, file id and align string, and
    /// replaced by VerifyFileId; it stays null if the header was never read.
    /// </summary>
    private IByteBufferOps _cipher;
    /// <summary>
    /// Paired with _videoFrames: both are passed into TryReadFramesWithDepends on a non-random
    /// video read and then replaced by its output; seeks and random reads set both to null.
    /// </summary>
    private FrameLink[] _videoFrameLinks;

    /// <summary>
    /// Декодер кадров.
    /// </summary>
    private readonly ArchiveFrameReader _frameReader;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="frameDecodingService">
    /// Сервис для декодирования видеокадров.
    /// </param>
    /// <param name="path">
    /// Путь к файлу.
    /// </param>
    /// <param name="getLinks">
    /// если истина, то выполнить поиск всех крайних кадоров
    /// </param>
    /// <param name="align">Способ выравнивания изображения</param>
    public McmArchiveReader(IFrameFactory frameDecodingService, string path, bool getLinks = true,
        string align = "")
    {
        if (frameDecodingService == null)
            throw new ArgumentNullException("frameDecodingService");

        _frameReader = new ArchiveFrameReader(frameDecodingService);

        _filePath = path;
        // In the shown code getLinks only switches logging on or off through LogIfEnabled; links
        // and fragments are read either way.
        loggingEnabled = getLinks;

        try
        {
            // A missing file is not an error: the constructor returns with the header unread and
            // _cipher null.
            if (File.Exists(path))
            {
                using (var fileStream = OpenFileStream())
                {
                    // Size in megabytes for the log, e.g. 3145728 bytes gives 3.
                    var s = fileStream.Length / 1024.0 / 1024.0;

                    LogIfEnabled(string.Format("We start reading MCM file: {0}, Size: {1} MB", path, s));

                    // The header is parsed only if its length is positive and the file is at least
                    // that long; otherwise the constructor returns silently.
                    var headerSize = ExportHeaderExtensions.ReadHeaderLength(fileStream);
                    if (headerSize > 0 && fileStream.Length >= headerSize)
                    {
                        var headerBytes = new byte[headerSize];
                        // Rewind so the buffer holds the header from byte 0, whatever
                        // ReadHeaderLength consumed.
                        fileStream.Position = 0;
                        if(fileStream.Read(headerBytes, 0, headerBytes.Length) == headerBytes.Length
                            && ArchiveInfo.ReadFrom(headerBytes, 0))
                        {
                            LogIfEnabled("Read the header of the MSM file: " + path);

                            var cryptoHelper = new CipherFactory();
                            // A wrong align value is not detected here; VerifyFileId rebuilds the
                            // cipher and checks it.
                            _cipher = cryptoHelper.CreateCipher(ArchiveInfo.EncryptionMode, ArchiveInfo.FileId, align);

                            // ReadLinks moves this stream's position, while ReadFragments opens
                            // its own stream. Both catch their own errors, so a damaged block
                            // leaves empty or partial lists instead of failing the open.
                            ReadLinks(fileStream);

                            ReadFragments();

                            fileStream.Position = ArchiveInfo.DataPosition;

                            _videoFrames = null;
                            _videoFrameLinks = null;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Every exception, including one from header parsing, is logged with the path and
            // rethrown wrapped with a fixed message.
            LogHost.LogException(e, "Error trying to open MCM file: " + path);
            throw new McmOpenFileException("message", e);
        }
    }

    /// <summary>
    /// Возвращает, зашифрован ли файл.
    /// </summary>
    public bool IsEncrypted
    {
        // Any nonzero mode counts as encrypted.
        get { return ArchiveInfo.EncryptionMode != 0; }
    }

    /// <summary>
    /// Empty because no stream is kept between calls; Dispose only calls this.
    /// </summary>
    public override void Close()
    {
    }

    public override void Dispose()
    {
        Close();
    }

    /// <summary>
    /// A video search uses the SecondItemListsById links, bounded by FirstArchivePos and
    /// LastVideoPos. Any other search uses the ThirdItemListsById links, bounded by VideoPos and
    /// SoundPos. The result is null if the channel is unknown, its start position is empty, no
    /// frame is found, or an exception is caught.
    /// </summary>
    public ArchivePos FindPosition(Guid channelId, bool isVideo, DateTime time, bool emulateBackwardDecoding)
    {
        try
        {
            if (isVideo)
            {
                // A new seek invalidates the cached frames of a sequential video read.
                _videoFrames = null;
                _videoFrameLinks = null;
            }

            ArchivedChannel channelInfo = null;
            // The loop does not stop at the first match, so with duplicate ids the last matching
            // channel is used.
            foreach (var t in ArchiveInfo.ArchivedChannels)
            {
                if (t.ChannelId == channelId)
                {
                    channelInfo = t;
                }
            }
            if (channelInfo != null)
            {
                using (var fileStream = OpenFileStream())
                {
                    FrameLink resultKey = null;
                    if (isVideo && channelInfo.FirstArchivePos != null && !channelInfo.FirstArchivePos.Equals(ArchivePos.Empty))
                    {
                        // The indexer throws if the channel has no link entry; the catch below
                        // turns that into null.
                        var beginPos = GetFrameLinkForTime(SecondItemListsById[channelId], time,
                            channelInfo.FirstArchivePos);
                        resultKey = _frameReader.FindNearestFrameLink(fileStream,
                            beginPos, channelInfo.LastVideoPos, time, emulateBackwardDecoding, 2000000, 120000);
                    }
                    else if (!isVideo && channelInfo.VideoPos != null && !channelInfo.VideoPos.Equals(ArchivePos.Empty))
                    {
                        var beginPos = GetFrameLinkForTime(ThirdItemListsById[channelId], time,
                            channelInfo.VideoPos);
                        resultKey = _frameReader.FindNearestFrameLink(fileStream,
                            beginPos, channelInfo.SoundPos, time, emulateBackwardDecoding, 2000000, 120000);
                    }
                    if (resultKey != null)
                        return new ArchivePos(resultKey.physicLink);
                }
            }

            return null;
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "MCM->TryFindNearestFramePos");
        }
        return null;
    }

    /// <summary>
    /// Reads the frame header at currentPos and steps to PrimaryPos when going forward or
    /// SecondaryPos when going back. Without realKeyEqualCheck that neighbour is returned as is.
    /// With it, predicted frames are skipped until a non-predicted one is reached. A null
    /// currentPos, an unreadable header or an exception all give null.
    /// </summary>
    public ArchivePos FindPositionRelative(Guid channelId, bool isVideo, ArchivePos currentPos, bool forward, bool realKeyEqualCheck)
    {
        try
        {
            if (currentPos == null)
                return null;

            using (var fileStream = OpenFileStream())
            {
                var linkInfo = _frameReader.ReadHeader(fileStream, currentPos);
                if (linkInfo == null)
                    return null;

                var nextPos = forward ? linkInfo.PrimaryPos : linkInfo.SecondaryPos;

                if (!realKeyEqualCheck)
                    return nextPos;

                var nextLinkInfo = _frameReader.ReadHeader(fileStream, nextPos);
                if (nextLinkInfo == null)
                    return null;

                // The recursion goes one level deeper for each predicted frame in a row, and each
                // level opens another stream while the outer ones stay open.
                if (FrameEncodingFormatsExtensions.IsPredictedFrame(nextLinkInfo.EncodingFormat))
                    return FindPositionRelative(channelId, isVideo, nextPos, forward, true);
                return nextPos;
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "MCM->TryFindNextFramePos");
        }
        return null;
    }

    /// <summary>
    /// A random video read drops the frame cache first, while a non-random video read passes the
    /// cached frames back to the frame reader. Non-video reads never use the cache. A FrameRef is
    /// returned only when the reader reports a positive result.
    /// </summary>
    public FrameRef TryReadFrame(Guid channelId, bool isVideo, ArchivePos framePos, bool randomRead = true)
    {
        try
        {
            if (randomRead && isVideo)
            {
                _videoFrames = null;
                _videoFrameLinks = null;
            }

            int framesCount;
            var preparedFramesWrappers = isVideo ? _videoFrames : null;
            var preparedFramesLinks = isVideo ? _videoFrameLinks : null;

            RawFrameWrapper[] resultFrames;
            FrameLink[] newPrepareWrappers;
            using (var fileStream = OpenFileStream())
            {
                var result = _frameReader.TryReadFramesWithDepends(fileStream, framePos, 0, 1, 
                    true, preparedFramesWrappers, preparedFramesLinks, false, out framesCount, out resultFrames, 
                    out newPrepareWrappers, _cipher);
                // The cache is replaced even when the read failed, so a failed read leaves it
                // holding that call's output.
                if (isVideo)
                {
                    _videoFrames = resultFrames;
                    _videoFrameLinks = newPrepareWrappers;
                }

                if (result > 0)
                {
                    return new FrameRef(resultFrames, channelId);
                }
            }
        }
        catch (Exception exp)
        {
            LogHost.LogException(exp, "MCM->TryReadFrame");
        }

        return null;
    }

    /// <summary>
    /// wm is always set to a new empty MemoryStream, even when false is returned. The block at
    /// WatermarkPosition is an Int32 length in machine byte order followed by that many bytes,
    /// which pass through _cipher.Compress; position 0 means there is no watermark.
    /// </summary>
    public bool TryReadWatermark(out Stream wm)
    {
        wm = new MemoryStream();

        if (ArchiveInfo.WatermarkPosition == 0)
            return false;

        try
        {
            using (var fileStream = OpenFileStream())
            {
                fileStream.Position = ArchiveInfo.WatermarkPosition;
                var bytesCountHolder = new byte[4];

                int size;

                if (fileStream.Read(bytesCountHolder, 0, 4) != 4)
                    return false;

                size = BitConverter.ToInt32(bytesCountHolder, 0);
                // Rejects negative lengths and lengths past the end of the file, e.g. a size of
                // 200 with 100 bytes left.
                if (!IsSizeWithinStream(fileStream, size))
                    return false;

                var watermarkBytes = new byte[size];
                if (fileStream.Read(watermarkBytes, 0, size) != size)
                    return false;

                // If the header was never read, _cipher is null; the resulting exception is caught
                // and false is returned.
                var res = _cipher.Compress(watermarkBytes);
                wm.Write(res, 0, res.Length);
                wm.Position = 0;
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Couldn't read watermark. {BAF0166C-6795-41BA-872E-F3C10FD931C9}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The new cipher built from key replaces _cipher even when the check fails, so later
    /// watermark, time zone and frame reads use it.
    /// </summary>
    public bool VerifyFileId(string key)
    {
        if (ArchiveInfo.EncryptionMode == EncryptionMode.None)
            return true; // does't use encryption

        var cryptoHelper = new CipherFactory();
        _cipher = cryptoHelper.CreateCipher(ArchiveInfo.EncryptionMode, ArchiveInfo.FileId, key);
        return CheckKey();
    }

    /// <summary>
    /// Получить данные о часовом поясе файла.
    /// </summary>
    /// <returns>Данные о часовом поясе файла.</returns>
    public McmTimeZoneData ReadTimeZone()
    {
        // Uses the same length-prefixed block layout as the watermark, deserialized after the
        // cipher transform; every failure returns a default McmTimeZoneData.
        if (ArchiveInfo.TimeZonePosition == 0)
            return new McmTimeZoneData();

        try
        {
            using (var fileStream = OpenFileStream())
            {
                fileStream.Position = ArchiveInfo.TimeZonePosition;
                var bytesCountHolder = new byte[4];

                if (fileStream.Read(bytesCountHolder, 0, 4) != 4)
                    return new McmTimeZoneData();

                var size = BitConverter.ToInt32(bytesCountHolder, 0);
                if (!IsSizeWithinStream(fileStream, size))
                    return new McmTimeZoneData();

                var tzBytes = new byte[size];

                if (fileStream.Read(tzBytes, 0, size) != size)
                    return new McmTimeZoneData();

                return BinarySerializer.Deserialize<McmTimeZoneData>(_cipher.Compress(tzBytes));
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, "Unable to decode the time zone. {47A790F3-8061-4070-A7F7-42F27B509DE1}");
            return new McmTimeZoneData();
        }
    }

    /// <summary>
    /// Expects links sorted by ascending time and takes the last one whose Time is not after the
    /// requested time. For example, with links at 10, 20 and 30 and time 25, it picks 20. If the
    /// list is empty or time is before the first link, defaultLink is returned unchanged; otherwise
    /// the result keeps defaultLink's FileId with the link's Id.
    /// </summary>
    private ArchivePos GetFrameLinkForTime(List<LinkPair> links, DateTime time, ArchivePos defaultLink)
    {
        if (!links.Any())
            return defaultLink;

        LinkPair linkHolder = null;
        foreach (var link in links)
        {
            // Stopping at the first later link relies on the list being sorted.
            if (link.Time > time)
                break;

            linkHolder = link;
        }

        if (linkHolder != null)
            defaultLink = new ArchivePos(defaultLink.FileId, linkHolder.Id);

        return defaultLink;
    }

    /// <summary>
    /// The fragment block holds, per channel in Channels order, an Int32 count and then count pairs
    /// of Int64 DateTime.ToBinary values for start and end. A short read throws, and the catch
    /// leaves RecordFragments with only the channels read so far. A negative count gives an empty
    /// list, and a duplicate channel id makes Add throw.
    /// </summary>
    private void ReadFragments()
    {
        try
        {
            RecordFragments.Clear();
            if (ArchiveInfo.FragmentsPosition <= 0)
            {
                LogIfEnabled("Error: I can not read the recording fragments, becauseThe position of fragments is unknown.Most likely, an error occurred when creating MSM file.Fragments will be absent.");
                return;
            }

            using (var fileStream = OpenFileStream())
            {
                fileStream.Position = ArchiveInfo.FragmentsPosition;
                foreach (var channelInfo in Channels)
                {
                    // One 8-byte buffer serves both the 4-byte count and the 8-byte timestamps.
                    var bytesCountHolder = new byte[8];

                    if (fileStream.Read(bytesCountHolder, 0, 4) != 4)
                        throw new Exception();

                    var fragmentsCount = BitConverter.ToInt32(bytesCountHolder, 0);
                    var recordedFragments = new List<TimeRange>();
                    for (var i = 0; i < fragmentsCount; i++)
                    {
                        if (fileStream.Read(bytesCountHolder, 0, 8) != 8)
                            throw new Exception();

                        var start = DateTime.FromBinary(BitConverter.ToInt64(bytesCountHolder, 0));

                        if (fileStream.Read(bytesCountHolder, 0, 8) != 8)
                            throw new Exception();

                        var end = DateTime.FromBinary(BitConverter.ToInt64(bytesCountHolder, 0));

                        var fragment = new TimeRange { FirstTimestamp = start, LastTimestamp = end };

                        recordedFragments.Add(fragment);
                    }
                    RecordFragments.Add(channelInfo.ChannelId, recordedFragments);
                }
            }
            LogIfEnabled("Read record fragments.");
        }
        catch (Exception e)
        {
            LogIfEnabled("Error: I can not read the recording fragments, becauseWhen reading, I / O error occurred.Most likely, an error occurred when creating MSM file.Fragments will be absent.");
            LogHost.LogException(e, "MCM->TryReadFragments;");
        }
    }

    /// <summary>
    /// An empty list is registered for every channel before reading, so FindPosition's indexers
    /// find an entry even when links are absent or unreadable. The links block holds the
    /// SecondItemListsById lists for all channels, then the ThirdItemListsById lists, each in
    /// Channels order, starting at LinksPosition. A read error partway through leaves the lists
    /// already filled.
    /// </summary>
    private void ReadLinks(FileStream fileStream)
    {
        try
        {
            SecondItemListsById.Clear();
            ThirdItemListsById.Clear();

            foreach (var channelInfo in Channels)
            {
                var frameKeysV = new List<LinkPair>();
                SecondItemListsById.Add(channelInfo.ChannelId, frameKeysV);

                var frameKeysP = new List<LinkPair>();
                ThirdItemListsById.Add(channelInfo.ChannelId, frameKeysP);
            }

            if (ArchiveInfo.LinksPosition <= 0)
            { 
                LogIfEnabled("Error: I can not read links for fast positioning, becauseThe position of links is unknown.Most likely, when creating MSM file, an error occurred or MSM file was created to version 1.12.The positioning on the file will be slow.");
                return;
            }

            fileStream.Position = ArchiveInfo.LinksPosition;
            foreach (var channelInfo in Channels)
            {
                ReadLinkList(fileStream, SecondItemListsById[channelInfo.ChannelId]);
            }
            foreach (var channelInfo in Channels)
            {
                ReadLinkList(fileStream, ThirdItemListsById[channelInfo.ChannelId]);
            }
            LogIfEnabled("Read links for quick positioning");
        }
        catch (Exception e)
        {
            LogIfEnabled("Error: I can not read links for fast positioning, becauseI / O error occurred.Most likely, an error occurred when creating MSM file.The positioning on the file will be slow.");
            LogHost.LogException(e, "MCM->TryReadLinks");
        }
    }

    /// <summary>
    /// Reads an Int32 count and then count fixed-size records, each parsed by LinkPair from the
    /// reused buffer; a short read throws to the caller.
    /// </summary>
    private void ReadLinkList(FileStream fileStream, List<LinkPair> frameKeysV)
    {
        var bytes = new byte[LinkPair.Size];
        if (fileStream.Read(bytes, 0, 4) != 4)
            throw new Exception();

        var count = BitConverter.ToInt32(bytes, 0);

        for (var i = 0; i < count; i++)
        {
            if (fileStream.Read(bytes, 0, LinkPair.Size) != LinkPair.Size)
                throw new Exception();

            var key = new LinkPair(bytes, 0);
            frameKeysV.Add(key);
        }
    }

    /// <summary>
    /// Ensures the length fits in what remains after the current position; the subtraction is done
    /// in long, so large files do not overflow.
    /// </summary>
    private static bool IsSizeWithinStream(Stream stream, int size)
    {
        return size >= 0 && size <= stream.Length - stream.Position;
    }

    /// <summary>
    /// Reads the length-prefixed block at KeyCheckPosition, passes it through the current cipher,
    /// and compares the result read as a Guid with the header's FileId. Every failure, including
    /// any exception, returns false.
    /// </summary>
    private bool CheckKey()
    {
        if (ArchiveInfo.EncryptionMode == EncryptionMode.None)
            return true; // does't use encryption

        try
        {
            using (var fileStream = OpenFileStream())
            {
                fileStream.Position = ArchiveInfo.KeyCheckPosition;
                var bytesCountHolder = new byte[4];

                int size;

                if (fileStream.Read(bytesCountHolder, 0, 4) != 4)
                    return false;

                size = BitConverter.ToInt32(bytesCountHolder, 0);
                if (!IsSizeWithinStream(fileStream, size))
                    return false;

                var hashBytes = new byte[size];
                if (fileStream.Read(hashBytes, 0, size) != size)
                    return false;

                var shouldBeBytes = _cipher.Compress(hashBytes);
                // The Guid constructor throws unless exactly 16 bytes come out, and the catch
                // turns that into false.
                var should = new Guid(shouldBeBytes);
                if (should.Equals(ArchiveInfo.FileId))
                    return true;

                // значит не верный алигн
                return false;
            }
        }
        catch (Exception)
        {
        }

        return false;
    }
}
