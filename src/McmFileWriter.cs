/*
 * Writes an MCM archive file with a header at offset 0, frame records appended at a write cursor
 * kept in McmHeader.FragmentPrePos, and a trailer. The trailer holds per-source recording
 * fragments, video and sound link tables, an optional encrypted watermark and the encrypted file
 * id. WriteFrame appends a frame, writes the new frame's position into the earlier record named by
 * DependentFramesPos, and updates in-memory link and fragment lists that reach the disk only
 * through SaveFragments. The header is rewritten every hundredth video frame and after each
 * preallocation. Close writes the final trailer, rewrites the header and trims the file to the
 * trailer's end, all under the syncRoot lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;

public class McmFileWriter : MCMHeaderBase, IDisposable, IConnectionHandle, IArchiveFrameWriter2
{
    readonly IFrameFactory frameDecodingService;
    readonly string fileName;

    /// <summary>
    /// Preallocation multiplies the current length by this factor, so a 64 MiB file is extended to
    /// 128 MiB.
    /// </summary>
    private const double prePreallocatedSizeDefaultFactor = 2.0;
    /// <summary>
    /// 1 MiB (1,048,576 bytes); WriteFrame refuses frames once free space on the drive is at or
    /// below this.
    /// </summary>
    private const double NotEnoughSpaceLimit = 1048576;
    /// <summary>
    /// The fragment still being extended for currentSourceId; it is kept out of ArchivingFragments
    /// until it closes, so SaveFragments adds it only for the snapshot.
    /// </summary>
    FragmentInfo currentFragment;
    FileStream fileStream;
    /// <summary>
    /// Counts successfully written video frames to schedule periodic header flushes.
    /// </summary>
    long videoFrameCounter;
    Guid currentSourceId;
    readonly ExportNotifier watermarkParameters;
    /// <summary>
    /// Monitor locks are reentrant, so the recursive WriteFrame calls and Dispose calling Close can
    /// take this lock again on the same thread.
    /// </summary>
    readonly object syncRoot = new object();
    readonly ArchiveCipher encryptor;

    public McmFileWriter(IFrameFactory frameDecodingService, string fileName, ExportNotifier watermarkExportParameters, ArchiveExportFilter encryptionParameters, bool needToPreallocateSpace = true)
    {
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }
        if (watermarkExportParameters == null)
        {
            throw new ArgumentNullException("watermarkExportParameters");
        }
        this.watermarkParameters = watermarkExportParameters;
        var key = new EncryptorFactory();
        // The same encryptor, keyed by mode, FileId and password, is passed to every FrameRecord
        // and used for the watermark and the file id.
        encryptor = key.CreateEncryptor(encryptionParameters.EncryptionMode, McmHeader.FileId, encryptionParameters.Password);

        this.frameDecodingService = frameDecodingService;
        this.fileName = fileName;
        this.needToPreallocateSpace = needToPreallocateSpace;
        HasErrors = false;
        LogInfo(string.Format("Создаем MCM файл: {0}", fileName));
        lock (syncRoot)
        {
            try
            {
                // The early return leaves fileStream null, so Close and FlushHeader later return
                // without writing.
                if (!TransactionalFile.IsFileAvailable(fileName))
                {
                    HasErrors = true;
                    return;
                }
                fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, 8);
                McmHeader.EncryptionMode = encryptionParameters.EncryptionMode;

                var headerBytes = McmHeader.ToByteArray();
                if (headerBytes != null && headerBytes.Length > 0)
                {
                    // The header goes at offset 0, then the write cursor moves to FirstFramePos,
                    // where the first frame record starts.
                    McmHeader.FragmentPrePos = 0;
                    fileStream.Position = McmHeader.FragmentPrePos;
                    fileStream.Write(headerBytes, 0, headerBytes.Length);
                    McmHeader.FragmentPrePos = McmHeader.FirstFramePos;
                    fileStream.Position = McmHeader.FragmentPrePos;
                    fileStream.Flush();
                }
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, string.Format("Ошибка при попытке создать MCM файл: {0}", fileName));
                // Any failure while creating the file is logged and rethrown wrapped, so the
                // caller gets no half-built writer.
                throw new McmCreateFileException(string.Format("Ошибка при попытке создать MCM файл: {0}", fileName), ex);
            }
        }
    }

    public bool IsStopped { get; set; }

    public SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId,
        string channelName, bool saveDependencies = true, byte[] fishEyeSettings = null)
    {
        lock (syncRoot)
        {
            try
            {
                // Checked before the arguments, so a full drive reports NotEnoughSpace even for
                // null or empty input.
                if (NotEnoughFreeDiskSpace())
                {
                    return SaveFrameStatus.NotEnoughSpace;
                }
                if (frames == null || frames.Length < 1)
                {
                    return SaveFrameStatus.Error;
                }
                if (frames.Length > 1)
                {
                    // Every frame but the last is written by a recursive call that goes through
                    // the same checks; only the last frame's status is returned.
                    for (var i = 0; i < frames.Length - 1; i++)
                    {
                        WriteFrame(isVideo, new List<RawFrameWrapper> { frames[i] }.ToArray(), rotationModes,
                            srcId, channelName, false, fishEyeSettings);
                    }
                }
                var frame = frames.Last();
                var frameHeader = new FrameRecord(frameDecodingService, encryptor);
                frameHeader.FillFromFrame(frame, srcId);
                // When not empty, this is an earlier file position that receives this frame's
                // ArchivePos once the record is written.
                frameHeader.GradRecord.DependentFramesPos = McmLengthReader.GetFramesPos(McmHeader, srcId, isVideo);
                // The back-patch below and FlushHeader leave the stream elsewhere, so every record
                // starts by seeking back to the cursor.
                if (fileStream.Position != McmHeader.FragmentPrePos)
                {
                    fileStream.Position = McmHeader.FragmentPrePos;
                }
                // Captured before the write, so it holds where this frame's record begins.
                var archivePosNew = new ArchivePos(McmHeader.FileId, McmHeader.FragmentPrePos);
                if (frameHeader.WriteToFile(fileStream) > 0)
                {
                    // The cursor advances only when the record reports bytes written.
                    McmHeader.FragmentPrePos = fileStream.Position;

                    McmLengthReader.UpdateSavedPos(McmHeader, srcId, frame.FrameType == FrameTypes.Picture,
                        rotationModes, frame.TimeStamp, archivePosNew, frame.Id, channelName, fishEyeSettings);
                    if (frameHeader.GradRecord.DependentFramesPos != null &&
                        !frameHeader.GradRecord.DependentFramesPos.Equals(ArchivePos.Empty))
                    {
                        // Overwrites ArchivePos.Len bytes at the earlier position with this
                        // frame's position; the stream stays there until the next write seeks
                        // back.
                        fileStream.Position = frameHeader.GradRecord.DependentFramesPos.FilePos;
                        fileStream.Write(archivePosNew.ToByteArray(), 0, ArchivePos.Len);
                    }
                    UpdateLinksAfterWriteFrame(srcId, archivePosNew, frame);
                    UpdateFragmentsAfterWriteFrame(srcId, frame);
                    if (isVideo)
                    {
                        videoFrameCounter++;
                        // The counter is incremented first, so the header is flushed on the 99th,
                        // 199th, 299th video frame and so on.
                        if (videoFrameCounter % 100 == (100 - 1))
                        {
                            FlushHeader();
                        }
                    }
                    TryPreallocateMoreSpace();
                    return SaveFrameStatus.Success;
                }
                // A record that wrote nothing leaves the cursor unchanged and the call returns
                // Error.
                fileStream.Position = McmHeader.FragmentPrePos;
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, string.Format("MCM->WriteFrame"));
            }
            return SaveFrameStatus.Error;
        }
    }

    void TryPreallocateMoreSpace()
    {
        // Runs only when the cursor is within 1 MiB of the file's end. Below 64 MiB
        // TryToPreallocate refuses, so the file simply grows as frames are appended.
        if (McmHeader.FragmentPrePos + 1048576 > fileStream.Length && TryToPreallocate())
        {
            // The snapshot of fragments and links is written at the cursor and the cursor moves
            // past it, so later frames follow it; the flushed header then points at this snapshot.
            McmHeader.FragmentPrePos = SaveFragments(McmHeader.FragmentPrePos);
            FlushHeader();
        }
    }

    public override void Dispose()
    {
        lock (syncRoot)
        {
            Close();
        }
    }

    public override void Close()
    {
        lock (syncRoot)
        {
            try
            {
                // A null stream means the file was never opened or was already closed, so repeated
                // Close or Dispose calls do nothing.
                if (fileStream == null) return;

                // Trailer order is fragments and links, then watermark, then file id, each step
                // starting where the previous one ended.
                var newPos = SaveFragments(McmHeader.FragmentPrePos);
                newPos = SaveWatermark(newPos);
                newPos = SaveEncryptedFileId(newPos);

                FlushHeader();
                // Cuts off preallocated space beyond the trailer's end.
                fileStream.SetLength(newPos);
                fileStream.Dispose();
                fileStream = null;
            }
            catch (Exception ex)
            {
                ErrorLogger.LogException(ex, string.Format("MCMWriter->Close"));
            }
        }
    }

    private long SaveWatermark(long pos)
    {
        // Without a watermark the position passes through unchanged, so the file id follows the
        // links directly.
        if (!watermarkParameters.NeedToInsertWatermark)
        {
            return pos;
        }
        try
        {
            using (var watermarkStream = new FileStream(watermarkParameters.WatermarkFileName, FileMode.Open, FileAccess.Read,
                FileShare.Read))
            {
                using (var watermarkMemStream = new MemoryStream())
                {
                    watermarkStream.CopyTo(watermarkMemStream);
                    var rawBytes = watermarkMemStream.ToArray();
                    // The whole watermark file is read into memory and encrypted in one piece,
                    // then written as a 4-byte length and the encrypted bytes.
                    var byteArray = encryptor.FullEncryptStream(rawBytes);
                    var lenBytes = BitConverter.GetBytes(byteArray.Length);
                    fileStream.Position = pos;
                    fileStream.Write(lenBytes, 0, 4);
                    fileStream.Write(byteArray, 0, byteArray.Length);
                    McmHeader.WatermarkPos = pos;
                    pos = fileStream.Position;
                }
            }
            fileStream.Flush();
            return pos;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, "failed to save watermark");
            // On any exception this logs and returns the position as it stands, so the file id is
            // written there.
            return pos;
        }
    }

    private long SaveEncryptedFileId(long pos)
    {
        // Writes at the stream's current position, which after SaveWatermark is the position it
        // returned.
        McmHeader.FileIdPos = pos;
        var idBytes = McmHeader.FileId.ToByteArray();
        var encryptedBytes = encryptor.FullEncryptStream(idBytes);
        var lenBytes = BitConverter.GetBytes(encryptedBytes.Length);
        fileStream.Write(lenBytes, 0, 4);
        fileStream.Write(encryptedBytes, 0, encryptedBytes.Length);
        return fileStream.Position;
    }

    private void WriteArchiveBoundaryRecords(List<FrameLinkEntry> records)
    {
        // A 4-byte count, then each entry in FrameLinkEntry.Length bytes; an empty list writes
        // only a zero count.
        fileStream.Write(BitConverter.GetBytes(records.Count), 0, 4);
        foreach (var rec in records)
        {
            fileStream.Write(rec.ToByteArray(), 0, FrameLinkEntry.Length);
        }
    }

    private void FlushHeader()
    {
        if (fileStream == null) return;

        try
        {
            // The header is rewritten in place at offset 0, so its byte length must not change
            // between writes.
            fileStream.Position = 0;
            var headerBytes = McmHeader.ToByteArray();
            if (headerBytes != null)
            {
                fileStream.Write(headerBytes, 0, headerBytes.Length);
                fileStream.Flush();
            }
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, string.Format("MCM->FlushHeader"));
        }
        finally
        {
            // Restores the write cursor even if the header write failed.
            fileStream.Position = McmHeader.FragmentPrePos;
        }
    }

    private long SaveFragments(long filePos)
    {
        try
        {
            fileStream.Position = filePos;
            // The open fragment is appended for the snapshot and removed again at the end, so it
            // keeps growing in memory.
            if (currentFragment != null)
            {
                ArchivingFragments[currentSourceId].Add(currentFragment);
            }
            // Layout per channel, in Channels order: a 4-byte fragment count, then an 8-byte start
            // and an 8-byte end per fragment from DateTime.ToBinary.
            McmHeader.ArchivingFragmentPos = fileStream.Position;
            foreach (var source in Channels)
            {
                // A channel with no fragments still gets an entry, so it writes a zero count and
                // every channel has a slot.
                if (!ArchivingFragments.ContainsKey(source.Id))
                {
                    ArchivingFragments.Add(source.Id, new List<FragmentInfo>());
                }
                var dictionaryArchivingFragmentInfos = ArchivingFragments[source.Id];
                var countBytes = BitConverter.GetBytes(dictionaryArchivingFragmentInfos.Count);
                fileStream.Write(countBytes, 0, 4);
                foreach (var dictionaryArchivingFragmentInfo in dictionaryArchivingFragmentInfos)
                {
                    var startBytes = BitConverter.GetBytes(dictionaryArchivingFragmentInfo.StartMomentCorrected.Value.ToBinary());
                    fileStream.Write(startBytes, 0, 8);
                    var endBytes = BitConverter.GetBytes(dictionaryArchivingFragmentInfo.EndMomentCorrected.Value.ToBinary());
                    fileStream.Write(endBytes, 0, 8);
                }
            }
            if (currentFragment != null)
            {
                ArchivingFragments[currentSourceId].RemoveAt(ArchivingFragments[currentSourceId].Count - 1);
            }
            // Video link tables for all channels follow, then sound link tables for all channels,
            // each in Channels order.
            McmHeader.ArchivingFragmentPostPos = fileStream.Position;
            foreach (var source in Channels)
            {
                if (!VideoLinks.ContainsKey(source.Id))
                {
                    VideoLinks.Add(source.Id, new List<FrameLinkEntry>());
                }
                WriteArchiveBoundaryRecords(VideoLinks[source.Id]);
            }

            foreach (var source in Channels)
            {
                if (!SoundLinks.ContainsKey(source.Id))
                {
                    SoundLinks.Add(source.Id, new List<FrameLinkEntry>());
                }
                WriteArchiveBoundaryRecords(SoundLinks[source.Id]);
            }
            var num = fileStream.Position;
            LogInfo("Успешно сохранили в конец файла фрагменты и ссылки");

            return num;
        }
        catch (Exception ex)
        {
            ErrorLogger.LogException(ex, string.Format("MCM->SaveFragmentsAndLinks"));
            // On failure the position passed in is returned, so callers treat the trailer as not
            // written.
            return filePos;
        }
    }

    private void UpdateLinksAfterWriteFrame(Guid srcId, ArchivePos writtenPos, RawFrameWrapper writtenFrame)
    {
        // Dependent frames get no link entry; only frames that stand alone can be jump targets.
        if (writtenFrame.IsDependentFrame())
        {
            return;
        }

        var links = writtenFrame.IsSoundFrame()
            ? SoundLinks
            : VideoLinks;

        List<FrameLinkEntry> recordsForSource;
        if (!links.ContainsKey(srcId))
        {
            recordsForSource = new List<FrameLinkEntry>();
            links.Add(srcId, recordsForSource);
        }

        recordsForSource = links[srcId];

        // A new entry is added for the first frame of a source and then only when the frame starts
        // more than 1 MiB past the last entry; at 10,000,000 the next entry needs a start of
        // 11,048,577 or later.
        if (!recordsForSource.Any() || (writtenPos.FilePos - recordsForSource.Last().FilePos) > 1048576)
        {
            recordsForSource.Add(new FrameLinkEntry(writtenPos.FilePos, writtenFrame.TimeStamp));
        }
    }

    private void UpdateFragmentsAfterWriteFrame(Guid srcId, RawFrameWrapper writtenFrame)
    {
        // Fragments are spans of frames from one source whose timestamps are less than 5 seconds
        // apart; a gap of 5 seconds or more ends a span.
        if (ArchivingFragments.ContainsKey(srcId))
        {
            // On a source switch the open fragment is stored under its own source before the new
            // source's state is loaded.
            if (currentSourceId != srcId)
            {
                if (currentFragment != null)
                {
                    ArchivingFragments[currentSourceId].Add(currentFragment);
                }
                // The source's own last fragment goes on when this frame is within 5 seconds of
                // its end.
                var fragments = ArchivingFragments[srcId];
                currentFragment = fragments.LastOrDefault();
                if (currentFragment != null && Math.Abs((writtenFrame.TimeStamp - currentFragment.EndMomentCorrected.Value).TotalSeconds) < 5.0)
                {
                    fragments.RemoveAt(fragments.Count - 1);
                }
                else
                {
                    currentFragment = null;
                }
            }
            currentSourceId = srcId;
            if (currentFragment == null)
            {
                currentFragment = new FragmentInfo();
            }
            // A fragment with no bounds yet starts and ends at this frame.
            if (!currentFragment.StartMomentCorrected.HasValue || !currentFragment.EndMomentCorrected.HasValue)
            {
                currentFragment.StartMomentCorrected = writtenFrame.TimeStamp;
                currentFragment.EndMomentCorrected = writtenFrame.TimeStamp;
                return;
            }
            // The comparison uses Math.Abs, so a timestamp up to 5 seconds earlier also extends
            // the fragment; with end 12:00:00, a frame at 12:00:04 extends it and one at 12:00:06
            // closes it.
            if (Math.Abs((writtenFrame.TimeStamp - currentFragment.EndMomentCorrected.Value).TotalSeconds) < 5.0)
            {
                currentFragment.EndMomentCorrected = writtenFrame.TimeStamp;
                return;
            }
            // The closed fragment joins the list and currentFragment becomes null, so the source's
            // next frame opens a new fragment.
            ArchivingFragments[srcId].Add(currentFragment);
            currentFragment = null;
            return;
        }
        // A source seen for the first time stores the open fragment, gets an empty list, and the
        // recursive call then takes the branch above.
        if (currentFragment != null)
        {
            ArchivingFragments[currentSourceId].Add(currentFragment);
        }
        currentFragment = null;
        ArchivingFragments.Add(srcId, new List<FragmentInfo>());
        UpdateFragmentsAfterWriteFrame(srcId, writtenFrame);
    }

    private bool TryToPreallocate()
    {
        try
        {
            var currentSize = (double)fileStream.Length;
            var desiredSizeByProp = currentSize * prePreallocatedSizeDefaultFactor;
            var maxPossibleSize = desiredSizeByProp - currentSize;
            var driveInfo = new DriveInfo(Path.GetPathRoot(fileName));

            // Needs free space at least equal to the current size and a file of at least 64 MiB
            // (67,108,864 bytes); a 100 MiB file needs 100 MiB free to grow to 200 MiB.
            if (driveInfo.AvailableFreeSpace >= maxPossibleSize && currentSize >= 64 * 1048576)
            {
                fileStream.SetLength((long)desiredSizeByProp);
                return true;
            }
            return false;
        }
        catch (Exception)
        {                
            // Any failure, such as an unreadable drive, just skips preallocation.
            return false;
        }
    }

    private bool NotEnoughFreeDiskSpace()
    {
        try
        {
            var driveInfo = new DriveInfo(Path.GetPathRoot(fileName));
            // If the drive cannot be queried, the catch below returns false, so writing continues.
            return driveInfo.AvailableFreeSpace <= NotEnoughSpaceLimit;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
