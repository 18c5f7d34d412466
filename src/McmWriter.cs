/*
 * Creates an MCM archive file and fills it in three stages. The constructor writes a header from
 * ArchiveInfo at offset 0. WriteFrame then appends frame records and updates per-channel time
 * fragments and link lists in memory. Close writes those indexes plus watermark, InfoData and
 * time-zone blocks, rewrites the header with their positions, and truncates the file. All work on
 * the stream runs under _syncObj, and Dispose and the recursive WriteFrame re-enter that lock. The
 * stream position is moved for back-patches and header rewrites, so appending code first seeks
 * back to ArchiveInfo.LastPosition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

using Gardalor.Archiving;
using Gardalor.Archiving.MCM;
using Gardalor.Config;

public class McmWriter : ArchiveReaderBase, IDisposable, IConnectionHandle, IArchiveExporter
{
    private readonly IFrameFactory _frameDecodingService;
    private readonly string _archiveFilePath;
    /// <summary>
    /// Free-space floor of 1 MiB; once available space is at or below it, WriteFrame refuses frames
    /// with NotEnoughSpace.
    /// </summary>
    private const double DriveSpaceLimit = 1048576d;
    private const int DefaultBufferSize = 8;
    /// <summary>
    /// Headroom of 1 MiB past LastPosition that TryResizeFileSever requires before it tries to grow
    /// the file.
    /// </summary>
    private const long IncreaseStep = 1048576L;
    /// <summary>
    /// Files shorter than 64 MiB are never pre-grown by IncreaseStreamSize.
    /// </summary>
    private const double IncreaseSizeLimit = 67108864d;
    /// <summary>
    /// A new seek link is recorded only when a frame lies more than 1 MiB past the previous link of
    /// its list.
    /// </summary>
    private const long MinLinkDistance = 1048576L;
    /// <summary>
    /// The one open time fragment, owned by channel _lastCameraId; it is not in _videoFragments
    /// until closed or temporarily added by FlushIndexes.
    /// </summary>
    private TimeRange _fragment;
    private FileStream _fileStream;
    /// <summary>
    /// Counts written video frames only, to pace periodic header flushes.
    /// </summary>
    private long _videoFramesCount;
    private Guid _lastCameraId;
    private readonly object _syncObj = new object();
    private readonly IByteBufferOps _cipher;
    private readonly ArchiveExportOptions _archiveExportParameters;

    /// <summary>
    /// If the old file cannot be deleted, IsFileLocked is set and the constructor returns with
    /// _fileStream null; Close then does nothing.
    /// </summary>
    public McmWriter(IFrameFactory frameDecodingService, ArchiveExportOptions archiveExportParameters, bool enableLogging = true)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException(nameof(frameDecodingService));
        }

        if (archiveExportParameters == null)
        {
            throw new ArgumentNullException(nameof(archiveExportParameters));
        }

        EncryptionCredentials mcmSetting = archiveExportParameters.Selection;
        CipherFactory cipherFactory = new CipherFactory();
        _cipher = cipherFactory.CreateCipher(mcmSetting.Mode, ArchiveInfo.InfoData, mcmSetting.Password);
        _frameDecodingService = frameDecodingService;
        _archiveExportParameters = archiveExportParameters;
        // Only the first configured file name is used.
        _archiveFilePath = archiveExportParameters.FileNames.First();
        loggingEnabled = enableLogging;
        IsFileLocked = false;
        LogIfEnabled("Create a MCM file: " + _archiveFilePath);
        lock (_syncObj)
        {
            try
            {
                if (FileHelper.DeleteFile(_archiveFilePath) == false)
                {
                    IsFileLocked = true;
                    return;
                }
                _fileStream = new FileStream(_archiveFilePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, DefaultBufferSize);
                ArchiveInfo.Mode = mcmSetting.Mode;

                // The initial header reserves the start of the file; appending begins at
                // ArchiveInfo.DataLength, and FlushHeader later overwrites the same region.
                byte[] data = ArchiveInfo.ToByteArray();
                if (data != null && data.Length > 0)
                {
                    ArchiveInfo.LastPosition = 0;
                    _fileStream.Position = ArchiveInfo.LastPosition;
                    _fileStream.Write(data, 0, data.Length);
                    ArchiveInfo.LastPosition = ArchiveInfo.DataLength;
                    _fileStream.Position = ArchiveInfo.LastPosition;
                    _fileStream.Flush();
                }
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "Error trying to create a MCM file: " + _archiveFilePath);
                throw new McmCreateFileException("Error trying to create a MCM file: " + _archiveFilePath, ex);
            }
        }
    }

    public bool Skipped { get; set; }

    /// <summary>
    /// Writes frames for one source and returns Success only if the last frame was written; earlier
    /// frames in the array go through recursive calls whose results are ignored.
    /// </summary>
    public Gardalor.Archiving.ArchiveExport.SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true, byte[] fishEyeSettings = null)
    {
        lock (_syncObj)
        {
            try
            {
                // The free-space check comes before argument checks, so a nearly full drive
                // reports NotEnoughSpace even for an empty array.
                if (NeedToStopSave())
                {
                    return Gardalor.Archiving.ArchiveExport.SaveFrameStatus.NotEnoughSpace;
                }
                if (frames == null || frames.Length < 1)
                {
                    return Gardalor.Archiving.ArchiveExport.SaveFrameStatus.Error;
                }

                if (frames.Length > 1)
                {
                    for (int i = 0; i < frames.Length - 1; i++)
                    {
                        // The lock is re-entrant, so these nested calls run on the same thread
                        // without blocking.
                        WriteFrame(isVideo, new[] { frames[i] }, rotationModes, srcId, channelName, saveDependencies: false, fishEyeSettings: fishEyeSettings);
                    }
                }

                var frame = frames.Last();

                ArchiveFrameSerializer mcmFrame = new ArchiveFrameSerializer(_frameDecodingService, _cipher);
                mcmFrame.FillFromFrame(frame, srcId);
                // Gets the position of this source's previous record (video or not), which is used
                // below to patch that record.
                mcmFrame.header.InfoDataId = ExportHeaderExtensions.GetLastArchivePos(ArchiveInfo, srcId, isVideo);

                // A back-patch or header write can leave the stream elsewhere; new records must
                // always go at LastPosition.
                if (_fileStream.Position != ArchiveInfo.LastPosition)
                {
                    _fileStream.Position = ArchiveInfo.LastPosition;
                }

                // Captures where this record starts before writing moves the stream.
                var archByte = new ArchivePos(ArchiveInfo.InfoData, ArchiveInfo.LastPosition);
                if (mcmFrame.WriteArchiveData(_fileStream) > 0)
                {
                    ArchiveInfo.LastPosition = _fileStream.Position;
                    ExportHeaderExtensions.UpdateSavedPos(ArchiveInfo, srcId, frame.FrameType == FrameTypes.Picture, rotationModes, frame.TimeStamp, archByte, frame.Id, channelName, fishEyeSettings);

                    // Writes this record's position into the slot at the previous record's
                    // FilePos, chaining records of the same source; skipped for the first record,
                    // whose previous position is Empty.
                    if (mcmFrame.header.InfoDataId != null && !mcmFrame.header.InfoDataId.Equals(ArchivePos.Empty))
                    {
                        _fileStream.Position = mcmFrame.header.InfoDataId.FilePos;
                        _fileStream.Write(archByte.ToByteArray(), 0, ArchivePos.Len);
                    }
                    UpdateLinksAfterWriteFrame(srcId, archByte, frame);
                    UpdateFragmentsAfterWriteFrame(srcId, frame);

                    if (isVideo)
                    {
                        _videoFramesCount++;
                        // Rewrites the header on the 99th, 199th, 299th… video frame, since the
                        // remainder is 99 there.
                        if (_videoFramesCount % 100 == 99)
                        {
                            FlushHeader();
                        }
                    }

                    // Called after every successful write, whether or not the frame is video.
                    TryResizeFileSever();

                    return Gardalor.Archiving.ArchiveExport.SaveFrameStatus.Success;
                }
                // On a zero-length write, later writes resume at the last good end of data.
                _fileStream.Position = ArchiveInfo.LastPosition;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "MCM->WriteFrame");
            }
            return Gardalor.Archiving.ArchiveExport.SaveFrameStatus.Error;
        }
    }

    /// <summary>
    /// Grows the file ahead of writing and, after a successful grow, saves indexes and header so
    /// the file stays readable mid-export.
    /// </summary>
    private void TryResizeFileSever()
    {
        // Returns when at least 1 MiB of already allocated space remains, or when growing fails.
        // Example: length 100 MiB, LastPosition 99.5 MiB: 100.5 > 100, so it tries to grow.
        if (ArchiveInfo.LastPosition + IncreaseStep <= _fileStream.Length || false == IncreaseStreamSize())
        {
            return;
        }
        // LastPosition moves past the index data just written, so later frames are appended after
        // it.
        ArchiveInfo.LastPosition = FlushIndexes(ArchiveInfo.LastPosition);
        FlushHeader();
    }

    /// <summary>
    /// Finishes the file: each step returns the end of its block, which is the start of the next.
    /// </summary>
    public override void Close()
    {
        lock (_syncObj)
        {
            try
            {
                if (_fileStream == null)
                {
                    return;
                }
                // Fragments and links go at the end of the frame data, overwriting any earlier
                // mid-export index copy there.
                long streamSize = FlushIndexes(ArchiveInfo.LastPosition);
                streamSize = FlushIndexConfig(streamSize);
                streamSize = FlushLicense(streamSize);
                streamSize = FlushTimeZoneConfig(streamSize);
                // The header goes last because it stores the positions recorded by the steps
                // above.
                FlushHeader();
                // Cuts off space pre-allocated by IncreaseStreamSize beyond the final block.
                _fileStream.SetLength(streamSize);

                _fileStream.Dispose();
                _fileStream = null;
            }
            catch (Exception ex)
            {
                LogHost.LogException(ex, "MCMWriter->Close");
            }
        }
    }
    /// <summary>
    /// Writes the contents of the file named by WatermarkText, passed through _cipher.Clone, as a
    /// 4-byte length then the data; returns pos unchanged when disabled or on failure.
    /// </summary>
    private long FlushIndexConfig(long pos)
    {
        WatermarkInfo comSet = _archiveExportParameters.NameFormat;
        if (!comSet.NeedToInsertWatermark)
        {
            return pos;
        }
        try
        {
            using (FileStream fs = new FileStream(comSet.WatermarkText, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (MemoryStream memoryStream = new MemoryStream())
            {
                fs.CopyTo(memoryStream);
                byte[] userConfig = memoryStream.ToArray();
                byte[] info = _cipher.Clone(userConfig);
                // BitConverter uses the machine's byte order for this 4-byte length prefix.
                var headLen = BitConverter.GetBytes(info.Length);
                _fileStream.Position = pos;
                _fileStream.Write(headLen, 0, headLen.Length);
                _fileStream.Write(info, 0, info.Length);

                // Recorded only on success, so the header's UserConfigPos is left unset otherwise.
                ArchiveInfo.UserConfigPos = pos;
                pos = _fileStream.Position;
            }
            _fileStream.Flush();
            return pos;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "failed to save watermark");
            return pos;
        }
    }

    /// <summary>
    /// Relies on the stream already being at pos, left there by the previous step, because it does
    /// not seek.
    /// </summary>
    private long FlushTimeZoneConfig(long pos)
    {
        ArchiveInfo.TimeZoneConfigPos = pos;
        // Maps each exported entry's Id to its time-zone Id; duplicate entry Ids make ToDictionary
        // throw, which Close catches and logs.
        var timeZoneIdes = _archiveExportParameters.Entries.ToDictionary(info => info.Id, info => info.TimeZone.Id);
        var timeZoneByteData = BinarySerializer.Serialize(new McmTimeZoneData(_archiveExportParameters.ExportTimeZone.Id, timeZoneIdes));
        byte[] info2 = _cipher.Clone(timeZoneByteData);
        var headLen = BitConverter.GetBytes(info2.Length);
        _fileStream.Write(headLen, 0, 4);
        _fileStream.Write(info2, 0, info2.Length);
        return _fileStream.Position;
    }

    /// <summary>
    /// Close takes the same lock again, which is allowed because Monitor locks are re-entrant.
    /// </summary>
    public override void Dispose()
    {
        lock (_syncObj)
        {
            Close();
        }
    }

    /// <summary>
    /// Writes ArchiveInfo.InfoData through the cipher at the current position, which is assumed to
    /// equal pos, with a 4-byte length prefix.
    /// </summary>
    private long FlushLicense(long pos)
    {
        ArchiveInfo.InfoDataPos = pos;

        byte[] data = ArchiveInfo.InfoData.ToByteArray();
        byte[] info = _cipher.Clone(data);
        var headLen = BitConverter.GetBytes(info.Length);
        _fileStream.Write(headLen, 0, 4);
        _fileStream.Write(info, 0, info.Length);

        return _fileStream.Position;
    }

    /// <summary>
    /// Layout: a 4-byte count, then LinkPair.TotalFrameLength bytes for each pair.
    /// </summary>
    private void WriteHIndexes(List<LinkPair> coll)
    {
        _fileStream.Write(BitConverter.GetBytes(coll.Count), 0, 4);
        foreach (var item in coll)
        {
            _fileStream.Write(item.ToByteArray(), 0, LinkPair.TotalFrameLength);
        }
    }

    /// <summary>
    /// On failure it only logs, and the finally block still returns the stream to LastPosition so
    /// appending is not misplaced.
    /// </summary>
    private void FlushHeader()
    {
        // write header
        if (_fileStream == null)
        {
            return;
        }
        try
        {
            _fileStream.Position = 0;
            byte[] header = ArchiveInfo.ToByteArray();
            if (header != null)
            {
                _fileStream.Write(header, 0, header.Length);
                _fileStream.Flush();
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->FlushHeader");
        }
        finally
        {
            _fileStream.Position = ArchiveInfo.LastPosition;
        }
    }

    /// <summary>
    /// Writes per channel, in _frameProviderIdTimeZones order, a count plus start and end
    /// timestamps of each fragment, then the video link lists, then the sound link lists. Returns
    /// the end position, or flushPos if anything throws.
    /// </summary>
    private long FlushIndexes(long flushPos)
    {
        try
        {
            _fileStream.Position = flushPos;
            // The open fragment is added only for this write and removed again after the fragment
            // block, so it can keep growing.
            if (_fragment != null)
            {
                _videoFragments[_lastCameraId].Add(_fragment);
            }

            ArchiveInfo.VideoFragmentsPos = _fileStream.Position;
            // Channels with no data get an empty list, so each channel gets a count, possibly 0,
            // and readers can walk the blocks by channel order.
            foreach (ArchivedChannel pair in _frameProviderIdTimeZones)
            {
                if (!_videoFragments.ContainsKey(pair.ChannelId))
                {
                    _videoFragments.Add(pair.ChannelId, new List<TimeRange>());
                }

                List<TimeRange> list = _videoFragments[pair.ChannelId];
                _fileStream.Write(BitConverter.GetBytes(list.Count), 0, 4);
                foreach (TimeRange info in list)
                {
                    // Each timestamp is stored as 8 bytes from DateTime.ToBinary.
                    byte[] start = BitConverter.GetBytes(info.FirstTimestamp.Value.ToBinary());
                    _fileStream.Write(start, 0, 8);
                    byte[] end = BitConverter.GetBytes(info.LastTimestamp.Value.ToBinary());
                    _fileStream.Write(end, 0, 8);
                }
            }
            if (_fragment != null)
            {
                _videoFragments[_lastCameraId].RemoveAt(_videoFragments[_lastCameraId].Count - 1);
            }

            // Only the start of the video link block is recorded; the sound link block follows it
            // directly.
            ArchiveInfo.VideoLinksPos = _fileStream.Position;
            foreach (ArchivedChannel pair in _frameProviderIdTimeZones)
            {
                if (!SecondItemListsById.ContainsKey(pair.ChannelId))
                {
                    SecondItemListsById.Add(pair.ChannelId, new List<LinkPair>());
                }

                WriteHIndexes(SecondItemListsById[pair.ChannelId]);
            }

            foreach (ArchivedChannel pair in _frameProviderIdTimeZones)
            {
                if (!ThirdItemListsById.ContainsKey(pair.ChannelId))
                {
                    ThirdItemListsById.Add(pair.ChannelId, new List<LinkPair>());
                }

                WriteHIndexes(ThirdItemListsById[pair.ChannelId]);
            }

            var returnPos = _fileStream.Position;
            LogIfEnabled("Successfully saved fragments and links to the end of the file.");
            return returnPos;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "MCM->SaveFragmentsAndLinks");
            // Returns the start position on failure, so callers keep writing at the data end.
            return flushPos;
        }
    }

    /// <summary>
    /// Keeps a sparse seek table of non-dependent frames: sound frames go to ThirdItemListsById,
    /// others to SecondItemListsById.
    /// </summary>
    private void UpdateLinksAfterWriteFrame(Guid srcId, ArchivePos writtenPos, RawFrameWrapper writtenFrame)
    {
        if (writtenFrame.IsDependentFrame())
        {
            return;
        }

        var destDictionary = writtenFrame.IsSoundFrame() ? ThirdItemListsById : SecondItemListsById;

        List<LinkPair> list;
        if (!destDictionary.ContainsKey(srcId))
        {
            list = new List<LinkPair>();
            destDictionary.Add(srcId, list);
        }
        list = destDictionary[srcId];

        // Example: last link Id 5,000,000 and new FilePos 6,000,000 differ by 1,000,000 (not >
        // 1,048,576), so no link is added; at 6,100,000 one is.
        if (!list.Any() || writtenPos.FilePos - list.Last().Id > MinLinkDistance)
        {
            list.Add(new LinkPair(writtenPos.FilePos, writtenFrame.TimeStamp));
        }
    }

    /// <summary>
    /// Groups a channel's frames into time ranges whose gaps are under 5 seconds, tracking only one
    /// open range across all channels.
    /// </summary>
    private void UpdateFragmentsAfterWriteFrame(Guid srcId, RawFrameWrapper writtenFrame)
    {
        if (_videoFragments.ContainsKey(srcId) == true)
        {
            // Switching channels closes the previous channel's open fragment into its list.
            if (_lastCameraId != srcId)
            {
                if (_fragment != null)
                {
                    _videoFragments[_lastCameraId].Add(_fragment);
                }
                // The channel's own last fragment goes on when this frame is within 5 seconds of
                // its end.
                var fragments = _videoFragments[srcId];
                _fragment = fragments.LastOrDefault();
                if (_fragment != null && Math.Abs((writtenFrame.TimeStamp - _fragment.LastTimestamp.Value).TotalSeconds) < 5.0)
                {
                    fragments.RemoveAt(fragments.Count - 1);
                }
                else
                {
                    _fragment = null;
                }
            }
            _lastCameraId = srcId;
            if (_fragment == null)
            {
                _fragment = new TimeRange();
            }

            // A freshly created fragment starts and ends at this frame.
            if (_fragment.FirstTimestamp.HasValue == false || _fragment.LastTimestamp.HasValue == false)
            {
                _fragment.FirstTimestamp = writtenFrame.TimeStamp;
                _fragment.LastTimestamp = writtenFrame.TimeStamp;
            }
            else if (Math.Abs((writtenFrame.TimeStamp - _fragment.LastTimestamp.Value).TotalSeconds) < 5.0)
            {
                // Math.Abs also accepts frames up to 5 s earlier, which then become the new end.
                // Example: range ending 10:00:03, frame at 10:00:07 (4 s) extends it to 10:00:07.
                _fragment.LastTimestamp = writtenFrame.TimeStamp;
            }
            else
            {
                // A gap of 5 s or more closes the fragment into the list and leaves none open.
                _videoFragments[srcId].Add(_fragment);
                _fragment = null;
            }
        }
        else
        {
            // First frame from an unseen channel: close any open fragment, register the channel,
            // then recurse once, now taking the known-channel branch.
            if (_fragment != null)
            {
                _videoFragments[_lastCameraId].Add(_fragment);
            }

            _fragment = null;
            _videoFragments.Add(srcId, new List<TimeRange>());
            UpdateFragmentsAfterWriteFrame(srcId, writtenFrame);
        }
    }

    private bool IncreaseStreamSize()
    {
        try
        {
            double oldFileSize = _fileStream.Length;
            // Proposes doubling the file, so the space needed equals the current length; e.g. 100
            // MiB grows to 200 MiB only if 100 MiB is free.
            double newFileSize = oldFileSize + oldFileSize;
            double capacity = newFileSize - oldFileSize;
            DriveInfo driveInfo = new DriveInfo(System.IO.Path.GetPathRoot(_archiveFilePath));
            // Growth happens only once the file is at least 64 MiB.
            if (driveInfo.AvailableFreeSpace >= capacity && oldFileSize >= IncreaseSizeLimit)
            {
                _fileStream.SetLength((long)newFileSize);
                return true;
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    private bool NeedToStopSave()
    {
        try
        {
            DriveInfo driveInfo = new DriveInfo(System.IO.Path.GetPathRoot(_archiveFilePath));
            // Example: 1,048,576 bytes free or fewer stops saving.
            return driveInfo.AvailableFreeSpace <= DriveSpaceLimit;
        }
        catch (Exception)
        {
            // If drive information cannot be read, saving continues.
            return false;
        }
    }
}
