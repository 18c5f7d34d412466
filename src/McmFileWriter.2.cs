using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Writes frames sequentially at Timeline.WritePosition; the fragment and link tables are rewritten
/// after the frames whenever the file grows and on Close. All public work runs under fileLock.
/// </summary>
public class McmFileWriter : ArchiveReaderBase, IDisposable, IConnectionHandle, IArchiveFrameWriter {
    readonly IFrameFactoryService frameDecodingService;
    readonly string FilePath;

    const double MCM_FILE_MIN_SPACE_IN_GB = 2;
    const double MCM_FILE_MIN_SPACE_IN_BYTES = 1024 * 1024;

    IndexedRecord currentFragment = null;
    FileStream fs;
    long counter;
    Guid fragmentSrcId;
    readonly object fileLock = new object();

    public McmFileWriter(IFrameFactoryService frameService, string filePath, bool loggingEnabled = true) {
        if (frameService == null) {
            throw new ArgumentNullException("frameDecodingService");
        }

        frameDecodingService = frameService;
        FilePath = filePath;
        LoggingEnabled = loggingEnabled;

        LogIfEnabled(string.Format("Создаем MCM файл: {0}", filePath));

        lock (fileLock) {
            try {
                // FileMode.Create truncates any existing file at this path. FileShare.ReadWrite
                // lets other readers open the file while it is being written.
                fs = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite, 8);

                byte[] headerBytes = Timeline.ToByteArray();
                if (headerBytes != null && headerBytes.Length != 0) {
                    Timeline.WritePosition = 0L;

                    fs.Position = Timeline.WritePosition;

                    fs.Write(headerBytes, 0, headerBytes.Length);
                    // Frames start at BlockSize, not at the end of the header bytes, so the header
                    // can be rewritten in place later without overwriting frame data.
                    Timeline.WritePosition = Timeline.BlockSize;
                    fs.Position = Timeline.WritePosition;
                    fs.Flush();
                }
            } catch (Exception obj) {
                LogHost.LogException(obj, string.Format("Ошибка при попытке создать MCM файл: {0}", filePath));
                // Any failure while creating the file is logged and rethrown wrapped, so a writer
                // is never returned without an open stream.
                throw new McmCreateFileException(string.Format("Ошибка при попытке создать MCM файл: {0}", filePath), obj);
            }
        }
    }
    public SaveFrameStatus WriteFrame(bool isVideo, RawFrameWrapper[] frames, RotationModes rotationModes, Guid srcId, string channelName, bool saveDependencies = true) {
        //saveDependencies игнорим. Оставляем только для совместимости сигнатуры метода интерфейса

        lock (fileLock) {
            try {

                // The free-space check runs before the argument check, so a full drive reports
                // NotEnoughSpace even for an empty frame array.
                if (NotEnoughSpaceOnDrive()) {
                    return SaveFrameStatus.NotEnoughSpace;
                }

                if (frames == null || frames.Length < 1) {
                    return SaveFrameStatus.Error;
                }

                // All frames except the last are written through recursive single-frame calls.
                // Their results are ignored, and re-entering the lock is allowed because the same
                // thread already holds it.
                if (frames.Length > 1) {
                    for (int i = 0; i < frames.Length - 1; i++) {
                        WriteFrame(isVideo, new RawFrameWrapper[] { frames[i] }, rotationModes, srcId, channelName, saveDependencies: false);
                    }
                }

                var lastFrame = frames.Last();
                var frameData = new ArchiveFrameSerializer(frameDecodingService);
                frameData.FillFromFrame(lastFrame, srcId);
                // The dependency position is taken before this frame is recorded, so it points at
                // the earlier frame of the same source and kind.
                frameData.Header.UpdatedDependency = PositionTracker.GetDependentFramePosition(Timeline, srcId, isVideo);
                // Earlier back-patching or header writes can move the stream, so it is returned to
                // the end of the frame data before appending.
                if (fs.Position != Timeline.WritePosition) {
                    fs.Position = Timeline.WritePosition;
                }

                ArchivePos archivePos = new ArchivePos(Timeline.ExportId, Timeline.WritePosition);    //пишем данные в архив
                if (frameData.WriteTo(fs) > 0) {
                    Timeline.WritePosition = fs.Position;
                    PositionTracker.UpdateSavedPos(Timeline, srcId, lastFrame.FrameType == FrameTypes.Picture, rotationModes, lastFrame.TimeStamp, archivePos, lastFrame.Id, channelName);
                    if (frameData.Header.UpdatedDependency != null && !frameData.Header.UpdatedDependency.Equals(ArchivePos.Empty)) { //в кадре есть ссылки
                        // Back-patch: the new frame's position is written into the earlier frame's
                        // slot at UpdatedDependency.FilePos. This moves the stream, and the next
                        // write or WriteHeader puts it back.
                        fs.Position = frameData.Header.UpdatedDependency.FilePos;
                        fs.Write(archivePos.ToByteArray(), 0, ArchivePos.Len);
                    }
                    //Добавим новые фрагменты и ссылки, если нужно
                    UpdateLinksAfterWriteFrame(srcId, archivePos, lastFrame);
                    UpdateFragmentsAfterWriteFrame(srcId, lastFrame);

                    if (isVideo) {
                        counter++;
                        // For video frames the header is rewritten on counts 99, 199, 299 and so
                        // on, once every 100 frames.
                        if (counter % 100 == 99) {
                            WriteHeader();
                        }
                    }

                    //Если место в файле заканчивается, расширяем файл
                    HandleEndOfFile();
                    return SaveFrameStatus.Success;
                }
                // A write that returns zero bytes leaves WritePosition unchanged, and the stream
                // is rewound so the next frame overwrites any partial data.
                fs.Position = Timeline.WritePosition;
            } catch (Exception obj) {
                LogHost.LogException(obj, "MCM->WriteFrame");
            }

            return SaveFrameStatus.Error;
        }
    }
    /// <summary>
    /// Если место в текущем файле заканчивается, расширяем файл
    /// </summary>
    private void HandleEndOfFile() {
        // Growth is triggered when less than 1 MB remains between WritePosition and the physical
        // file length.
        if (Timeline.WritePosition + 1024 * 1024 > fs.Length) { // если оставшийся в файле объем меньше 1 Мб
            if (EnsureFileSizeForNextFrame()) {                            //то увеличиваем размер файла, если после этого места станет слишком мало на диске, не увеличиваем
                // The tables are written right after the frames, but WritePosition is then moved
                // past them. Later frames are appended after the tables, and each rewrite
                // supersedes the previous copy.
                Timeline.WritePosition = SaveFragmentsAndLinks(Timeline.WritePosition);      //переписываем оглавление в конец файла 
                WriteHeader();
            }
        }

    }
    
    public override void Close() {
        lock (fileLock) {
            try {
                if (fs != null) {
                    //сохраняем фрагменты и ссылки в конец файла
                    long n = SaveFragmentsAndLinks(Timeline.WritePosition);
                    WriteHeader();

                    // Trims the doubled, unused tail so the file ends exactly after the tables.
                    fs.SetLength(n);
                    fs.Dispose();
                    fs = null;
                }
            } catch (Exception obj) {
                LogHost.LogException(obj, "MCMWriter->Close");
            }
        }
    }
    public override void Dispose() {
        lock (fileLock) {
            Close();
        }
    }
    #region Private methods

    #region Fragments and Links and MCM headre 
    private void SaveListForFileType(List<ChannelSubscription> x) {
        fs.Write(BitConverter.GetBytes(x.Count), 0, 4);
        foreach (ChannelSubscription fileTimes in x) {
            fs.Write(fileTimes.ToByteArray(), 0, ChannelSubscription.TotalLength);
        }
    }
    private void WriteHeader() {
        if (fs == null) {
            return;
        }

        try {
            fs.Position = 0L;
            byte[] array = Timeline.ToByteArray();
            if (array != null) {
                fs.Write(array, 0, array.Length);
                fs.Flush();
            }
        } catch (Exception obj) {
            LogHost.LogException(obj, "MCM->FlushHeader");
        } finally {
            fs.Position = Timeline.WritePosition;
        }
    }
    private long SaveFragmentsAndLinks(long startPosition) {
        try {
            fs.Position = startPosition;
            if (currentFragment != null) {
                // The open fragment is appended temporarily so it is included in the saved table,
                // then removed again below.
                PendingFrames[fragmentSrcId].Add(currentFragment); //сохраним текущий фрагмент в общий список в памяти, чтобы записать в архив
            }

            Timeline.FragmentsPosition = fs.Position;
            foreach (ArchiveEntry source in Sources) {
                if (!PendingFrames.ContainsKey(source.SourceId)) {
                    PendingFrames.Add(source.SourceId, new List<IndexedRecord>());
                }

                List<IndexedRecord> list = PendingFrames[source.SourceId];
                // Per-source layout: an Int32 count, then pairs of 8-byte DateTime.ToBinary start
                // and end values. Sources are written in the order of Sources.
                fs.Write(BitConverter.GetBytes(list.Count), 0, 4);
                foreach (IndexedRecord fragmentItem in list) {
                    fs.Write(BitConverter.GetBytes(fragmentItem.StartTime.Value.ToBinary()), 0, 8);
                    fs.Write(BitConverter.GetBytes(fragmentItem.EndTime.Value.ToBinary()), 0, 8);
                }
            }

            if (currentFragment != null) {
                // Removes the entry added above, so the open fragment can keep extending in
                // memory.
                PendingFrames[fragmentSrcId].RemoveAt(PendingFrames[fragmentSrcId].Count - 1);    //убираем незакрытый фрагмент из общего списка в памяти.
                                                                                                  //Незакрытый фрагмент запишется в архив на следующий раз, когда закроется.
            }

            Timeline.LinksPosition = fs.Position;
            foreach (ArchiveEntry source in Sources) {
                // Empty lists are created for sources that have none, so every source writes a
                // count and the table stays aligned with Sources.
                if (!FrameSubscribers.ContainsKey(source.SourceId)) {
                    FrameSubscribers.Add(source.SourceId, new List<ChannelSubscription>());
                }

                SaveListForFileType(FrameSubscribers[source.SourceId]);
            }

            foreach (ArchiveEntry source in Sources) {
                if (!ChannelSubscribers.ContainsKey(source.SourceId)) {
                    ChannelSubscribers.Add(source.SourceId, new List<ChannelSubscription>());
                }

                SaveListForFileType(ChannelSubscribers[source.SourceId]);
            }

            long position = fs.Position;
            LogIfEnabled("Успешно сохранили в конец файла фрагменты и ссылки");
            return position;
        } catch (Exception obj) {
            LogHost.LogException(obj, "MCM->SaveFragmentsAndLinks");
        }

        return startPosition;
    }
    /// <summary>
    /// Обновляет списки ссылок аудио и видео при записи кадра в архив.
    /// writtenFrame может быть: кадр видео, аудио.
    /// P-кадром можно пренебречь.
    /// </summary>
    private void UpdateLinksAfterWriteFrame(Guid srcId, ArchivePos writtenPos, RawFrameWrapper writtenFrame) {
        //P-кадром можно пренебречь.
        if (writtenFrame.IsPFrame()) {
            return;
        }

        //аудио или видео кадр
        var isAudioFrame = writtenFrame.IsSoundFrame();
        var timesDict = isAudioFrame==true ? ChannelSubscribers : FrameSubscribers;

        //определяем, был ли со времени последнего обновления списка кадров, прошло достаточно времени для создания следующей ссылки
        if (!timesDict.ContainsKey(srcId)) {
            timesDict.Add(srcId, new List<ChannelSubscription>());
        }

        var lastListTimes = timesDict[srcId];
        // A new seek point is added only when the frame lies more than 1 MB past the previous one.
        // For example, points at 0 and 1048577 are kept, but a frame at 1048576 is skipped.
        if (!lastListTimes.Any() || writtenPos.FilePos - lastListTimes.Last().FilePos > 1024 * 1024) {
            lastListTimes.Add(new ChannelSubscription(writtenPos.FilePos, writtenFrame.TimeStamp));
        }
    }

    /// <summary>
    /// Ведение списка фрагментов для информирования о позициях начала и конца записей данных в файл по всем каналам по времени.
    /// Если за последние 5 секунд в файл с этого канала записывались кадры, то его фрагмент будет расширяться, т.е. его время конца будет сдвигаться. 
    ///Метод пытается расширить фрагмент и должен сам сделать начало/конец фрагмента, если нет, 
    ///т.е. это может быть только начало формирования фрагмента или окончание с закрытием старого и созданием нового.
    /// </summary>
    private void UpdateFragmentsAfterWriteFrame(Guid srcId, RawFrameWrapper writtenFrame) {
        if (PendingFrames.ContainsKey(srcId)) { // в этот файл от данного источника пишутся кадры
            if (fragmentSrcId != srcId) {
                if (currentFragment != null) {
                    PendingFrames[fragmentSrcId].Add(currentFragment);
                }
                // The source's own last fragment goes on when this frame is within 5 seconds of its end.
                var fragments = PendingFrames[srcId];
                currentFragment = fragments.LastOrDefault();
                if (currentFragment != null && Math.Abs((writtenFrame.TimeStamp - currentFragment.EndTime.Value).TotalSeconds) < 5.0) {
                    fragments.RemoveAt(fragments.Count - 1);
                } else {
                    currentFragment = null;
                }
            }
            fragmentSrcId = srcId;
            if (currentFragment == null) {
                currentFragment = new IndexedRecord();
            }

            if (currentFragment.StartTime.HasValue == false || currentFragment.EndTime.HasValue == false) {
                currentFragment.StartTime = writtenFrame.TimeStamp;
                currentFragment.EndTime = writtenFrame.TimeStamp;
            } else if (Math.Abs((writtenFrame.TimeStamp - currentFragment.EndTime.Value).TotalSeconds) < 5.0) {// Совпадение условию расширения текущего фрагмента
                currentFragment.EndTime = writtenFrame.TimeStamp;
            } else {
                PendingFrames[srcId].Add(currentFragment);      //сохраним текущий фрагмент в общий список
                currentFragment = null;
            }
            return;
        }

        // A frame from a new source closes the open fragment under the previous source's id before
        // tracking of the new source starts.
        if (currentFragment != null) {
            PendingFrames[fragmentSrcId].Add(currentFragment);
        }

        currentFragment = null;

        PendingFrames.Add(srcId, new List<IndexedRecord>());

        // Recursion runs once: the key now exists, so the first branch handles the frame.
        UpdateFragmentsAfterWriteFrame(srcId, writtenFrame);
    }
    private bool EnsureFileSizeForNextFrame() {
        try {
            //увеличиваем размер файла
            double currentLength = fs.Length;
            double extendedLength = currentLength * 2.0; //увеличим длину файла вдвое, чтобы не расширять каждый раз и избежать фрагментации файла на диске
            double plusLength = extendedLength - currentLength; // сколько прибавим

            var drive = new DriveInfo(Path.GetPathRoot(FilePath));
            var driveFreeSpaceBytes = drive.AvailableFreeSpace;
            // Doubling happens only once the file reaches 64 MB and the drive has room for the
            // added length. The file stream does not grow the file by itself before then, so below
            // 64 MB the tables are not rewritten here.
            if (driveFreeSpaceBytes >= plusLength && currentLength >= 64 * 1024 * 1024) {
                // если на диске хватает места для прибавки и файл уже получил 64 Мб
                fs.SetLength((long)extendedLength);     //то расширяем файл       
                return true;
            }

            return false;
        } catch (Exception) {
            return false;
        }
    }
    private bool NotEnoughSpaceOnDrive() {
        try {
            var drive = new DriveInfo(Path.GetPathRoot(FilePath));
            var driveFreeSpaceBytes = drive.AvailableFreeSpace;
            // The threshold is 1 MB. A failed drive query counts as enough space, so writing
            // continues.
            if (driveFreeSpaceBytes <= MCM_FILE_MIN_SPACE_IN_BYTES) {
                return true;
            }

            return false;
        } catch (Exception) {
            return false;
        }
    }
    #endregion

    #endregion
}
