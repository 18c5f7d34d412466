/*
 * Exports archived video for a list of channels on a background thread and reports the outcome
 * through caller-supplied delegates. StartExport runs WorkFunc on a new thread, which picks
 * single-file or per-file export from keepTimestamps. Both export paths call ExportChannel per
 * channel, which asks the subclass to start delivering frames through StartChannelFrames and then
 * drains SaveFramesQueue into an ArchiveFrameSaverBase. Subclasses fill that queue from their own
 * callbacks and use the volatile StopRequested and NoMoreFrames flags, which are shared with the
 * worker thread, to coordinate with it. When the work ends, WorkFunc's finally block decides which
 * single completion or error delegate to raise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.ArchiveExport;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;
using log4net;

/// <summary>
/// Экспорт видео с сервера
/// </summary>
public abstract class ArchiveExportWorkerBase : IDisposable
{
    private bool _isCompleted;

    /// <summary>
    /// Set by StartExport; a subclass may replace it per channel with the single-channel request.
    /// </summary>
    protected ArchiveExportRequest CurrentTask;

    private Action<ExportFinishedEventArgs> _exportFinished;
    private Action<ExportArchiveErrorType> _showError;
    private Action<RawFrameWrapper, Guid, int, bool> _onRepresentVideoFrame;
    private Action<Guid> _onFinishedOneChannel;
    private Action<Guid> _onStartedOneChannel;

    /// <summary>
    /// Продолжать экспорт - false; Остановить - true
    /// </summary>
    protected volatile bool StopRequested;

    /// <summary>
    /// Кадры закончились или произошла ошибка при получении кадра
    /// </summary>
    protected volatile bool NoMoreFrames;

    private ThreadWrapper _workThread;
    /// <summary>
    /// Running total of video frames saved in the current export, across channels in separate-file
    /// mode; passed to the finished callback.
    /// </summary>
    private volatile int _savedFramesCount;
    /// <summary>
    /// Decides in WorkFunc's finally block whether the finished callback or an error callback is
    /// raised.
    /// </summary>
    private bool _isSuccess;

    /// <summary>
    /// Файл недоступен для записи
    /// </summary>
    private bool _isFileLocked;

    /// <summary>
    /// Хотя бы один файл экспорта был успешно записан
    /// </summary>
    public bool IsCompleted
    {
        get { return _isCompleted; }
        private set { _isCompleted = value; }
    }

    /// <summary>
    /// Filled by the subclass's frame callbacks and drained by ExportChannel on the worker thread;
    /// every FrameRef taken out must be disposed.
    /// </summary>
    protected readonly DataQueue<FrameRef> SaveFramesQueue =
        new Gardalor.Queues.DependentAndSoundFrameQueue(10000, 10000);

    private readonly IFrameFactory _frameFactory;

    /// <summary>
    /// Must start delivering frames for channelId into SaveFramesQueue, and set NoMoreFrames when
    /// the source runs out.
    /// </summary>
    protected abstract void StartChannelFrames(ArchiveExportRequest request, Guid channelId);

    /// <summary>
    /// Called after each dequeued video frame, so a pull-based source can fetch the next batch only
    /// as fast as frames are consumed.
    /// </summary>
    protected abstract void RequestNextVideoFrames();

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="exportFinishedSuccessfully">Делегат окончания экспорта</param>
    /// <param name="showError">Делегат, вызываемый при ошибке</param>
    protected ArchiveExportWorkerBase(
        IFrameFactory frameDecodingService,
        Action<ExportFinishedEventArgs> exportFinishedSuccessfully,
        Action<ExportArchiveErrorType> showError,
        Action<RawFrameWrapper, Guid, int, bool> onRepresentVideoFrame,
        Action<Guid> onFinishedOneChannel,
        Action<Guid> onStartedOneChannel)
    {
        // Only the frame factory is required; every callback may be null, because each On* helper
        // checks its delegate before calling it.
        if (frameDecodingService == null)
        {
            throw new ArgumentNullException("frameDecodingService");
        }
        _frameFactory = frameDecodingService;
        _exportFinished = exportFinishedSuccessfully;
        _showError = showError;
        _onRepresentVideoFrame = onRepresentVideoFrame;
        _onFinishedOneChannel = onFinishedOneChannel;
        _onStartedOneChannel = onStartedOneChannel;
    }

    public void Dispose()
    {
        // Callbacks are cleared first, so a worker thread that is still running skips them;
        // Dispose does not wait for that thread.
        _exportFinished = null;
        _showError = null;
        _onRepresentVideoFrame = null;
        _onFinishedOneChannel = null;
        _onStartedOneChannel = null;
        StopExport();
    }

    /// <summary>
    /// Запуск экспорта
    /// </summary>
    public void StartExport(ArchiveExportRequest request)
    {
        CurrentTask = request;
        // Stops and joins any previous worker first, so each instance runs only one export thread
        // at a time.
        StopAndJoinWorker();
        _workThread = ThreadWrapper.RunWithParameter(CurrentTask, WorkFunc, "Archive Export");
    }

    public void StopAndJoinWorker()
    {
        try
        {
            StopExport();

            if (_workThread != null)
            {
                // If Join returns false after waiting up to 120000, the thread is interrupted
                // instead of being left running.
                if (!_workThread.Join(120000))
                {
                    _workThread.InterruptAndStop();
                }
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "sfefesdfsd");
        }
        finally
        {
            // Cleared even when stopping throws, so the next StartExport always creates a fresh
            // thread.
            _workThread = null;
        }
    }

    public virtual void StopExport()
    {
        try
        {
            _isSuccess = true;
            // ExportChannel checks this flag on every pass of its loop, and the per-channel loops
            // check it between channels.
            StopRequested = true;
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "dffdgfgd");
        }

    }

    private void OnExportFinished(int framesCount, List<string> outputPaths)
    {
        var result = new ExportFinishedEventArgs(framesCount, IsCompleted, outputPaths);
        // The delegate is copied to a local so that Dispose nulling the field between the check
        // and the call cannot cause a null call.
        var action = _exportFinished;
        if (action != null)
        {
            action(result);
        }
    }

    /// <summary>
    /// Ошибка при сохранении
    /// </summary>
    private void OnConversionError()
    {
        var action = _showError;
        if (action != null)
        {
            action(ExportArchiveErrorType.WhenConvertation);
        }
    }

    /// <summary>
    /// Ошибка диспетчера архива (нет места)
    /// </summary>
    private void OnNotEnoughSpace()
    {
        var action = _showError;
        if (action != null)
        {
            action(ExportArchiveErrorType.WhenNotEnoughSpace);
        }
    }

    /// <summary>
    /// Ошибка при создании файла
    /// </summary>
    private void OnFileCreationError()
    {
        var action = _showError;
        if (action != null)
        {
            action(ExportArchiveErrorType.WhenCreatingAviFile);
        }
    }

    /// <summary>
    /// Ошибка когда файл не свободен для записи
    /// </summary>
    private void OnFileLocked()
    {
        var action = _showError;
        if (action != null)
        {
            action(ExportArchiveErrorType.WhenFileIsLocked);
        }
    }


    private void OnChannelFinished(Guid channelId)
    {
        var action = _onFinishedOneChannel;
        if (action != null)
        {
            action(channelId);
        }
    }

    private void OnChannelStarted(Guid channelId)
    {
        var action = _onStartedOneChannel;
        if (action != null)
        {
            action(channelId);
        }
    }

    /// <summary>
    /// экспорт
    /// </summary>
    /// <param name="threadArgs"></param>
    private void WorkFunc(ThreadArgs threadArgs)
    {
        CancellationToken cancellationToken = threadArgs.CancellationToken;
        var args = threadArgs.Parameter as ArchiveExportRequest;
        if (args == null)
        {
            return;
        }

        // Set only when McmCreateFileException is caught; it then selects OnFileCreationError over
        // OnConversionError.
        bool isMovAviFileCreated = false;

        // Error counter shared by every channel of this run; ExportChannel throws
        // GardalorException once it exceeds 350.
        int countFramesAddToExportCh = 0;
        bool onePacketCreatedSuccessfully = false;

        _isSuccess = true;
        _isFileLocked = false;
        try
        {
            if (args.keepTimestamps)
            {
                ExportToSingleFile(cancellationToken, args, ref countFramesAddToExportCh,
                    out onePacketCreatedSuccessfully);
            }
            else
            {
                ExportToSeparateFiles(cancellationToken, args, ref countFramesAddToExportCh,
                    out onePacketCreatedSuccessfully);
            }

            // A locked output file counts as failure even though no exception was thrown.
            _isSuccess = !_isFileLocked;
        }
        catch (McmCreateFileException)
        {
            isMovAviFileCreated = true;
            _isSuccess = false;
        }
        catch (NotEnoughSpaceOnDiskException)
        {
            // This handler raises the space error here, and the finally block then also raises the
            // conversion error because _isSuccess is false.
            OnNotEnoughSpace();
            _isSuccess = false;
        }
        catch (GardalorException) //слишком много ошибок при сохранении кадров
        {
            _isSuccess = false;
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "Unexpected error while export (2)");
            _isSuccess = false;
        }
        finally
        {
            // Success of the export (at least one output closed) is reported apart from
            // _isSuccess, so a stopped or partly failed run can still report completed output.
            IsCompleted = onePacketCreatedSuccessfully;
            // Frames left in the queue by an early exit or an exception are disposed here.
            ClearSaveQueue();

            // In this case _isSuccess is also false, so the conversion error is raised after the
            // locked-file error.
            if (_isFileLocked) //если файл занят
            {
                OnFileLocked();
            }

            if (_isSuccess) //если сохранение было полным
            {
                OnExportFinished(_savedFramesCount, args.outputPaths);
            }
            else //произошла какая-то ошибка в процессе сохранения
            {
                if (isMovAviFileCreated)
                {
                    OnFileCreationError();
                }
                else
                {
                    OnConversionError();
                }
            }
        }
    }

    private void ExportToSeparateFiles(
       CancellationToken cancellationToken,
       ArchiveExportRequest args,
       ref int countFramesAddToExportCh,
       out bool onePacketCreatedSuccessfully)
    {
        // Both export paths reset the stop flag and the frame total at the start of each run.
        StopRequested = false;
        _savedFramesCount = 0;

        var exportedChannelsManagementInfo = args.sourceItems;

        // ToDictionary throws if two source items share an Id, which WorkFunc reports as a
        // conversion error.
        var idNameDictionary = exportedChannelsManagementInfo.ToDictionary(exportChannelInfo => exportChannelInfo.Id, exportChannelInfo => exportChannelInfo.Name);

        bool isAnyVideoFrameInOneFileSuccessfulSaved = false;

        // Frame-number offset for the next channel. For example, if channel 0 saved 120 frames,
        // channel 1's frames are numbered from 120.
        int resultFrameNumber = 0;

        for (int t = 0; t < exportedChannelsManagementInfo.Count; t++)
        {
            if (StopRequested || cancellationToken.IsCancellationRequested)
            {
                break;
            }

            DeviceDescriptor exportManagementInfo = exportedChannelsManagementInfo[t];

            // Each channel gets its own single-channel request and its own saver, decoder and
            // buffer pool, so each channel produces its own output.
            ArchiveExportRequest archiveArgsCopy = args.ExtractSingle(t);

            if (!exportManagementInfo.IsSoundOn)
            {
                // Channels without sound are exported with isFullExport off.
                archiveArgsCopy.isFullExport = false;
            }

            OnChannelStarted(exportManagementInfo.Id);

            IMediaDecoder faceFinder = _frameFactory.CreateFrameQueue(false);
            ISoundFragmentProvider encExpPrgProvider = _frameFactory.CreateFrameBufferPool();
            ArchiveFrameSaverBase arcExpFrmSvr = ArchiveFrameSaverBase.CreateArchiveExportFrameSaver(_frameFactory, faceFinder,
                                                             encExpPrgProvider, idNameDictionary, archiveArgsCopy,
                                                            _onRepresentVideoFrame);

            using (arcExpFrmSvr)
            {
                ExportChannel(cancellationToken, archiveArgsCopy, exportManagementInfo.Id, arcExpFrmSvr, resultFrameNumber,
                                             ref countFramesAddToExportCh);

                resultFrameNumber += arcExpFrmSvr.VideoFramesSaved;

                ClearSaveQueue();

                // A stopped channel is not reported as finished, although its output is still
                // closed and checked below.
                if (!StopRequested)
                {
                    OnChannelFinished(exportManagementInfo.Id);
                }
            }

            // Runs after the using block, so the saver is disposed (and its file released) before
            // a zero-frame output is deleted.
            DeleteEmptyFile(arcExpFrmSvr);

            // One closed output in any channel is enough for the whole run to count as completed.
            isAnyVideoFrameInOneFileSuccessfulSaved = isAnyVideoFrameInOneFileSuccessfulSaved || arcExpFrmSvr.IsClosed;

            faceFinder.Dispose();
            encExpPrgProvider.Dispose();
        }

        onePacketCreatedSuccessfully = isAnyVideoFrameInOneFileSuccessfulSaved;
    }

    private void ExportToSingleFile(
       CancellationToken cancellationToken,
       ArchiveExportRequest args,
       ref int countFramesAddToExportCh,
       out bool onePacketCreatedSuccessfully)
    {
        StopRequested = false;
        _savedFramesCount = 0;

        var exportedChannelsManagementInfo = args.sourceItems
  ;
        var idNameDictionary = exportedChannelsManagementInfo.ToDictionary(a => a.Id, a => a.Name);

        IMediaDecoder faceFinder = _frameFactory.CreateFrameQueue(false);
        ISoundFragmentProvider encExpPrgProvider = _frameFactory.CreateFrameBufferPool();
        ArchiveFrameSaverBase arcExpFrmSvr = ArchiveFrameSaverBase.CreateArchiveExportFrameSaver(_frameFactory, faceFinder, encExpPrgProvider, idNameDictionary, args,
                                                                         _onRepresentVideoFrame);
        // If the output is pending, nothing is exported; WorkFunc then reports the file as locked.
        _isFileLocked = arcExpFrmSvr.IsOutputPending;

        if (!_isFileLocked)
        {
            using (arcExpFrmSvr)
            {
                // All channels share one saver and pass offset 0, so their frames go into the same
                // output.
                foreach (
                    DeviceDescriptor exportedChannelManagementInfo in
                        exportedChannelsManagementInfo)
                {
                    OnChannelStarted(exportedChannelManagementInfo.Id);

                    ExportChannel(cancellationToken, args, exportedChannelManagementInfo.Id, arcExpFrmSvr,
                                                 0, ref countFramesAddToExportCh);

                    ClearSaveQueue();

                    if (!StopRequested)
                    {
                        OnChannelFinished(exportedChannelManagementInfo.Id);
                    }
                }
            }
        }

        DeleteEmptyFile(arcExpFrmSvr);

        onePacketCreatedSuccessfully = arcExpFrmSvr.IsClosed;

        faceFinder.Dispose();
        encExpPrgProvider.Dispose();
    }

    private void ClearSaveQueue()
    {
        try
        {
            // Frames are disposed one by one before the clear, so their buffers are released
            // rather than just dropped from the queue.
            var deqFrms = SaveFramesQueue.DequeueAll();
            if (deqFrms != null)
            {
                foreach (var frmRef in deqFrms)
                {
                    if (frmRef != null)
                    {
                        frmRef.Dispose();
                    }
                }

            }

            //если выйти до выгрузки всех кадров, то кадры занимают память
            SaveFramesQueue.Clear();
        }
        catch (Exception exc)
        {
            ErrorLogger.LogError(exc, "dfkkfgmgfkk");
        }
    }

    private void ExportChannel(CancellationToken cancellationToken,
        ArchiveExportRequest request,
        Guid channelId,
        ArchiveFrameSaverBase creatorAvi,
        int resFrNum, ref int countFramesAddToExportCh)
    {
        NoMoreFrames = false;

        // Clears leftovers from the previous channel before the source starts, so old frames
        // cannot be saved into this channel.
        SaveFramesQueue.Clear();

        StartChannelFrames(request, channelId);

        bool receivedFrameAfterEnd = false;

        // The loop keeps going while frames may still arrive or are queued. Once a video frame
        // past toDate is seen, it only drains what is already queued. Cancellation or a stop
        // request ends it at once.
        while (!cancellationToken.IsCancellationRequested &&
               (!NoMoreFrames || SaveFramesQueue.Count > 0) && !StopRequested &&
               (!receivedFrameAfterEnd || SaveFramesQueue.Count > 0))
        {

            // Waits up to 500 for a frame; a null result just goes round the loop again, so the
            // stop and end conditions are rechecked.
            using (FrameRef frame = SaveFramesQueue.Dequeue(500))
            {
                try
                {
                    bool frameTooFarAway = frame != null && frame.FrameWrapper.TimeStamp > request.toDate;

                    // Sound frames past toDate are dropped without ending the channel; only a late
                    // video frame marks the end.
                    if (frame == null
                        || (frameTooFarAway && frame.FrameWrapper.IsSoundFrame()))
                    {
                        continue;
                    }

                    if (frameTooFarAway && !frame.FrameWrapper.IsSoundFrame())
                    {
                        receivedFrameAfterEnd = true;
                        continue;
                    }

                    if (frame.FrameWrapper.IsVideoFrame())
                    {
                        RequestNextVideoFrames();
                    }


                    SaveFrameStatus success = creatorAvi.SaveFrame(frame, resFrNum);


                    // For example, with an offset of 120 and 30 frames saved by this saver, the
                    // reported total becomes 150.
                    _savedFramesCount = resFrNum + creatorAvi.VideoFramesSaved;
                    if (success == SaveFrameStatus.NotEnoughSpace)
                    {
                        throw new NotEnoughSpaceOnDiskException();
                    }
                }
                catch (NotEnoughSpaceOnDiskException exc)
                {
                    ErrorLogger.LogError(exc, "Not enough space while export");
                    // A full disk is rethrown at once so that WorkFunc stops the whole export.
                    throw;
                }
                catch (Exception exc)
                {
                    ErrorLogger.LogError(exc, "Unexpected error while export");

                    // Other per-frame errors are skipped until the shared counter passes 350; the
                    // 351st error aborts the export.
                    countFramesAddToExportCh++;
                    if (countFramesAddToExportCh > 350)
                    {
                        throw new GardalorException();
                    }
                }
            }



        }
    }

    private void DeleteEmptyFile(ArchiveFrameSaverBase creatorAvi)
    {
        //если что-то записали то не удаляем
        if (creatorAvi.VideoFramesSaved > 0)
        {
            return;
        }

        if (!System.IO.File.Exists(creatorAvi.FirstChannelId))
        {
            return;
        }

        try
        {
            System.IO.File.Delete(creatorAvi.FirstChannelId);
        }
        catch (Exception exc)
        {
            // A failed delete is logged only; the export result is unaffected.
            ErrorLogger.LogError(exc, "Не удалось удалить пустой файл после экспорта. {938AE0D9-9193-4E30-97DE-A9664AA2AFB5}");
        }
    }
}
