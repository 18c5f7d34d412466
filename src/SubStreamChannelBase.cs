/*
 * Runs one background worker per device substream. The worker waits for system startup, connects
 * with exponential backoff and pulls frames until the source fails or cancellation is requested,
 * then closes the connection and reconnects. Subclasses supply TryConnect, ReceiveFrames and
 * CloseConnection. The base class wraps each of these so that network, IO and SubStreamException
 * failures are logged at debug level and become a retry or a no-data event instead of ending the
 * thread. Frames reach the NewRawFrame event through RaiseVideoFrame and RaiseSoundFrame, and
 * archive channels make a single pass that ends with an end-of-data event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Gardalor;
using Gardalor.ClientServer.ClientLib;
using Gardalor.Config;
using Gardalor.Frames.Sound;
using Gardalor.Frames.Video;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public abstract class SubStreamChannelBase
{


    #region Fields

    /// <summary>
    /// Only the archive constructor sets this. It selects archive stream types, a single pass of
    /// the work loop, a join in Stop, and giving up after the second failed connect.
    /// </summary>
    protected readonly Boolean IsArchive;

    protected Guid ChannelGuid;

    protected string ChannelDescription;
    /// <summary>
    /// Параметры устройства видеонаблюдения.
    /// </summary>
    protected ConnectionParameters conParams;
    /// <summary>
    /// Параметры подпотока.
    /// </summary>
    protected SubStreamParameters subParams;

    public AuthInfo Auth;

    protected ThreadWrapper WorkerThread;

    private Boolean _isNarrow;

    protected string StatusText;

    protected int StatusCode;

    protected string ServerAddress;

    protected string SessionToken;

    protected NetworkCredential credentials;

    protected long StartTicks;

    protected long EndTicks;

    protected Boolean IsWorkerActive;

    /// <summary>
    /// The constructor fills this with a fresh Guid for every StreamTypes value, so no two
    /// instances share these ids.
    /// </summary>
    public Dictionary<StreamTypes, Guid> StreamGuids = new Dictionary<StreamTypes, Guid>();

    /// <summary>
    /// Set to true whenever a video or sound frame is raised. It is volatile so that writes from
    /// the worker thread are visible to other threads without locking.
    /// </summary>
    protected volatile Boolean DataReceived = true;

    /// <summary>
    /// Current wait between failed connects. It doubles after each failure and is reset to
    /// BaseRetryDelayMs after a successful connect.
    /// </summary>
    protected int RetryDelayMs = 1000;

    protected int BaseRetryDelayMs = 1000;

    /// <summary>
    /// Doubling stops once RetryDelayMs reaches this value. With the defaults the waits run 1000,
    /// 2000, 4000, 8000, 16000 and 32000 ms, and then stay at 32000.
    /// </summary>
    protected int MaxRetryDelayMs = 32000;

    protected Guid FrameSeqId = Guid.NewGuid();

    protected Guid SoundSeqId = Guid.NewGuid();
    #endregion

    #region ctor

    /// <summary>
    /// Идентификатор канала.
    /// </summary>
    public Guid ChannelId
    {
        get
        {
            return ChannelGuid;
        }
    }

    /// <summary>
    /// Описание подпотока.
    /// </summary>
    public string Name
    {
        get
        {
            return ChannelDescription;
        }
    }

    /// <summary>
    /// Параметры устройства видеонаблюдения.
    /// </summary>
    public ConnectionParameters ConParams
    {
        get
        {
            return conParams;
        }
    }

    /// <summary>
    /// Параметры подпотока.
    /// </summary>
    public SubStreamParameters SubParams
    {
        get
        {
            return subParams;
        }
    }

    /// <summary>
    /// Инициализирует новый экземпляр класса.
    /// </summary>
    /// <param name="conParams">
    /// Параметры устройства видеонаблюдения.
    /// </param>
    /// <param name="subParams">
    /// Параметры подпотока.
    /// </param>
    protected SubStreamChannelBase(ConnectionParameters conParams, SubStreamParameters subParams)
        : this(conParams)
    {
        this.subParams = subParams;
    }

    protected SubStreamChannelBase(ConnectionParameters conParams, ArchiveSubStreamParameters subParams)
        : this(conParams)
    {
        IsArchive = true;
    }

    /// <summary>
    /// Shared setup for both public constructors, which chain here before setting subParams or
    /// IsArchive.
    /// </summary>
    private  SubStreamChannelBase(ConnectionParameters connectionParams)
    {
        conParams = connectionParams;
        string devTypeName;
        // A device type id missing from the plugin host's model names is shown as "dedicated" in
        // the description instead of failing construction.
        if (!ApplicationHost.PluginHost.DeviceModelNames.TryGetValue(conParams.DevTypeId, out devTypeName))
        {
            devTypeName = "dedicated";
        }
        ChannelDescription = string.Format("SStype = {0}, DevType = {1}, Ip = {2}.", GetType().Name, devTypeName, conParams.Address);
        _isNarrow = conParams.IsNarrow;
        // Built once from the connection login and password. It can later be replaced through the
        // Credentials setter.
        credentials = new NetworkCredential(conParams.Login, conParams.Password);
        ChannelGuid = conParams.Id;
        foreach (StreamTypes streamType in Enum.GetValues(typeof(StreamTypes)))
        {
            StreamGuids[streamType] = Guid.NewGuid();
        }
    }


    /// <summary>
    /// Дополнительное управление подпотоком.
    /// </summary>
    public Boolean IsNarrow
    {
        get
        {
            return _isNarrow;
        }
        set
        {
            _isNarrow = value;
        }
    }

    /// <summary>
    /// Доступ к содержимому.
    /// </summary>
    public NetworkCredential Credentials
    {
        get
        {
            return credentials;
        }
        set
        {
            credentials = value;
        }
    }


#endregion

#region Public Methods

    /// <summary>
    /// Запускает поток работы с подпотоком.
    /// </summary>
    public void Start()
    {
        // The old worker is captured before Stop clears WorkerThread, so that the join below can
        // still wait up to 60 s for it to exit. This keeps two workers from touching the same
        // connection at once.
        ThreadWrapper previousWorker = WorkerThread;
        Stop();
        if (previousWorker != null && previousWorker.IsAlive)
        {
            previousWorker.Join(60000);
        }
        // A new worker runs DoWork under a thread name built from Name and ChannelId, using the
        // maximum stack size.
        WorkerThread = ThreadWrapper.Run(DoWork, string.Format(" {0}, SubStream Id = {1}", Name, ChannelId), ThreadUtils.ThreadMaxStackSize);
    }

    /// <summary>
    /// Останавливает поток работы с подпотоком.
    /// </summary>
    public void Stop()
    {
        // Calling Stop without a worker, or a second time, does nothing because WorkerThread is
        // null.
        if (WorkerThread != null)
        {
            if (WorkerThread.IsAlive)
            {
                WorkerThread.InterruptAndStop();
                // Only archive channels block, for up to 60 s, until the interrupted worker
                // finishes. A live Stop returns immediately.
                if (IsArchive)
                {
                    WorkerThread.Join(60000);
                }
            }
            WorkerThread = null;
        }
    }

    /// <summary>
    /// Событие, сигнализирующее о поступлении нового кадра.
    /// </summary>
    public event NewRawFrameEventHandler NewRawFrame;


    /// <summary>
    /// Событие, возникает, когда от потока поступают другие типы данных(вреия для архива, состояние детектора видеопотока, сведения об исчезновении камеры и пр.)
    /// </summary>
    public event NewRawEventHandler NewRawEvent;


    protected void RaiseVideoFrame(RawVideoFrame newFrame)
    {
        DataReceived = true;
        ChannelStreamTypes progposedChannelStreamType;
        if(!IsArchive)
        {
            // For a live channel the substream's StreamType picks the channel stream type. When
            // subParams is null, the enum's default value is mapped instead.
            progposedChannelStreamType = (subParams?.StreamType).GetValueOrDefault().ToVideoChannelStreamType();
        }
        else
        {
            // Every archive video frame carries the fixed archive type, whatever the substream
            // settings are.
            progposedChannelStreamType = ChannelStreamTypes.CSV_Archive;
        }
        NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(progposedChannelStreamType, newFrame));
    }

    protected void RaiseSoundFrame(RawSoundFrame newFrame)
    {
        DataReceived = true;
        ChannelStreamTypes progposedChannelStreamType;
        if(!IsArchive)
        {
            progposedChannelStreamType = (subParams?.StreamType).GetValueOrDefault().ToSoundChannelStreamType();
        }
        else
        {
            progposedChannelStreamType = ChannelStreamTypes.CS_Archive;
        }
        NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(progposedChannelStreamType, newFrame));
    }

    protected void OnNewRawEvent(RawEvent newEvent)
    {
        NewRawEvent?.Invoke(this, new NewEventEventArgs(newEvent));
    }

    
    protected void RaiseNoDataEvent()
    {
        OnNewRawEvent(new DeviceNoDataConnectionEvent());
    }

    /// <summary>
    /// Признак того что поток работы с подпотоком запущен.
    /// </summary>
    public Boolean IsRunning
    {
        get
        {
            return IsWorkerActive;
        }
    }

#endregion

#region Implementation

    ///<summary>
    ///Инциализирует базовые поля кадра(номер в последовательности id последовательности, расширенный номер, штамп времени)
    ///</summary>
    public static void InitFrame(RawFrameWrapper frame,long numInSeq, Guid seqId)
    {
        // Fills the frame's sequence fields and stamps it with the current UTC time. Time is
        // therefore taken at the moment of the call, not at capture.
        frame.Id.NumInSeq = numInSeq;
        frame.Id.SeqId = seqId;
        frame.TimeStamp = DateTime.UtcNow;
    }


    
    /// <summary>
    /// Соединяется с устройством.
    /// </summary>
    /// <returns>
    /// Признак удачи.
    /// </returns>
    private Boolean TryConnectImpl()
    {
        try
        {
            // Logs the stream format, sound flag and channel number before each connect attempt.
            // When subParams is null, only the prefix is logged.
            string sp = "Proxy " +  (subParams != null ? "StreamFormat: " + subParams.StreamFormat + ". IsSoundOn: " + conParams.IsSoundOn + ". ChannelNum: " + conParams.ChannelNum : "");
            LogHost.LogDebugMessage(sp);
            return TryConnect();
        }
        catch (ThreadAbortException)
        {
            // Rethrown so that aborting the thread does not count as an ordinary failed connect.
            throw;
        }
        catch (WebException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            // Expected transport failures return false, which sends DoWork back into its backoff
            // loop instead of ending the worker.
            return false;
        }
        catch (IOException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            return false;
        }
        catch (SubStreamException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            return false;
        }
        catch (ServerConnectionException ex)
        {
            string msg;
            if (conParams != null)
            {
                msg =
                    $"Network error while try connect in SubStream: {conParams.Address} ({conParams.Id:D}). \r\n Error:\r\n  {ex.Message}";
            }
            else
            {
                msg = ("Network error while try connect in SubStream: \r\n" + ex.Message);
            }
            LogHost.LogDebugException(ex, msg);
            return false;

        }
        catch (Exception ex)
        {
            // Any other error is logged at full level but still returns false, so the worker keeps
            // retrying.
            LogHost.LogException(ex, "Error trying to connect to the camera.");
            return false;
        }
    }

    /// <summary>
    /// Закрывает соединение, перехватывая ошибки.
    /// </summary>
    private void FreeResources()
    {
        try
        {
            // Errors while closing are logged and swallowed, so the reconnect in DoWork's finally
            // block always goes ahead.
            CloseConnection();
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (SubStreamException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (WebException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (IOException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error when freeing resources.");
        }
    }

    virtual protected void ProcessSoundFrame(RawSoundFrame frame)
    {

    }



    public void HandleSoundFrame(RawSoundFrame frame)
    {
        try
        {
            // Runs the virtual ProcessSoundFrame, which does nothing unless a subclass overrides
            // it. Errors are logged and not passed back to the caller.
            ProcessSoundFrame(frame);
        }
        catch (ThreadAbortException)
        {
            throw;
        }
        catch (SubStreamException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (WebException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (IOException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error when freeing resources.");
        }
    }

    /// <summary>
    /// Получает новый кадр.
    /// </summary>
    /// <param name="cancellationToken">
    /// Источник сообщений о том, что пора бы и с циклом работы закругляться.
    /// </param>
    private void GrabNewFrame(CancellationToken cancellationToken)
    {
        try
        {
            // Returns when the subclass stops receiving. Every exception is turned into a no-data
            // event, so DoWork then frees resources and reconnects.
            ReceiveFrames(cancellationToken);
        }
        catch (SubStreamException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            RaiseNoDataEvent();
        }
        catch (WebException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            RaiseNoDataEvent();
        }
        catch (IOException ex)
        {
            LogHost.LogDebugMessage(ex.Message);
            RaiseNoDataEvent();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "Error receiving frames from the camera.");
            RaiseNoDataEvent();
        }
    }

    /// <summary>
    /// Рабочий цикл.
    /// </summary>
    /// <param name="threadArgs">
    /// Аргументы потока.
    /// </param>
    protected  void DoWork(ThreadArgs threadArgs)
    {
        try
        {
            CancellationToken cancellationToken = threadArgs.CancellationToken;
            // Until the system has started, the worker polls every 0 to 499 ms. Interrupts during
            // these sleeps are ignored, and only cancellation ends the wait early.
            if (!IpDevicesCommon.SystemStarted)
            {
                Random rnd = new Random();
                while (!cancellationToken.IsCancellationRequested && (IpDevicesCommon.SystemStarted == false))
                {
                    try
                    {
                        Thread.Sleep(rnd.Next(500));

                    }
                    catch (ThreadInterruptedException) { }
                }
            }
            while ( !cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Each failed attempt raises a no-data event and then waits RetryDelayMs
                    // before trying again.
                    while (!cancellationToken.IsCancellationRequested && TryConnectImpl() == false)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                        RaiseNoDataEvent();
                        // An archive worker gets two attempts. After the first failure the delay
                        // doubles from 1000 to 2000, so the second failure throws. The throw is
                        // caught below, resources are freed, and the end-of-data event follows.
                        if ((RetryDelayMs > BaseRetryDelayMs) && IsArchive)
                        {
                            throw new SubStreamException("I could not connect to the device archive");
                        }
                        try
                        {
                            Thread.Sleep(RetryDelayMs);
                        }
                        catch (ThreadInterruptedException) { }
                        // Doubling happens only while the delay is below the cap, so the default
                        // sequence stops at 32000 ms.
                        if (RetryDelayMs < MaxRetryDelayMs)
                        {
                            RetryDelayMs *= 2;
                        }

                    }
                    // A successful connect resets the backoff, so the next disconnect starts again
                    // from a 1000 ms wait.
                    RetryDelayMs = BaseRetryDelayMs;
                    IsWorkerActive = true;
                    // IsRunning reports true only while frames are being received after a
                    // successful connect.
                    GrabNewFrame(cancellationToken);
                    if (cancellationToken.IsCancellationRequested)
                    {
                        break;
                    }
                    // A short pause before closing and reconnecting. This keeps a source that ends
                    // immediately from spinning the loop.
                    Thread.Sleep(100);
                }
                catch (Exception ex)
                {
                    LogHost.LogException(ex, "{337AD7E4-193C-434B-9BEA-E9F2F7ED3390}");
                }

                finally
                {
                    // Every pass, whether it succeeded, threw or was cancelled, clears IsRunning
                    // and closes the connection before the next connect.
                    if (IsWorkerActive)
                    {
                        IsWorkerActive = false;
                    }
                    FreeResources();
                }
                // Archive channels never reconnect. They signal the end of data once and leave the
                // loop.
                if (IsArchive)
                {
                    OnNewRawEvent(new DevicelArchiveEndOfDataEvent());
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "{D11B42C7-E984-43EA-9D79-0B8B4393059F}");
        }
    }


    /// <summary>
    /// Соединяется с источником подпотока.
    /// </summary>
    protected abstract Boolean TryConnect();

    /// <summary>
    /// Закрывает соединение и чистит ресурсы.
    /// </summary>
    protected abstract void CloseConnection();

    /// <summary>
    /// Получает кадры от источника подпотока.
    /// </summary>
    protected abstract void ReceiveFrames(CancellationToken cancelToken);

    /// <summary>
    /// Возвращает сведения о соединении.
    /// </summary>
    protected abstract string GetConnectionInfo();

    /// <summary>
    /// Delegate signature for reporting a text description of a stream, together with its stream
    /// type and channel stream type.
    /// </summary>
    public delegate void StreamInfoHandler(StreamTypes streamType, ChannelStreamTypes channelType, string info);

    #endregion
}
