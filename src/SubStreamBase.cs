/*
 * Base for a stream that pulls raw video, sound and event data from a remote device or its archive
 * on a worker thread, and passes it on through the NewRawFrame and NewRawEvent events.
 * StartReceiving stops any earlier worker and starts RunConnectionLoop. That loop waits for system
 * startup, connects through the subclass's OpenConnection with exponential backoff, runs
 * ReadFrames until it returns or fails, and then releases the connection via CloseConnection in a
 * finally block. Subclasses call RaiseVideoFrame and RaiseSoundFrame from ReadFrames, and these
 * tag each frame as a live main, live additional or archive stream. Live streams loop back and
 * reconnect after each pass, while an archive stream makes one pass and ends with an end-of-data
 * event.
 */
using Gardalor;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using System;

public abstract class SubStreamBase
{
    /// <summary>
    /// Only the archive constructor sets this to true; it chooses the archive frame tags, the
    /// single pass in RunConnectionLoop and the extra join in StopReceiving.
    /// </summary>
    protected readonly Boolean IsArchive = false;

    protected Guid ChannelGuid;
    protected String DisplayName;

    /// <summary>
    /// ID подключения.
    /// </summary>
    public Guid ChannelId
    {
        get
        {
            return ChannelGuid;
        }
    }

    /// <summary>
    /// Короткое описание. 
    /// </summary>
    public 	String Name
    {
    	get            
    	{
    		return DisplayName;
    	}
    }

    /// <summary>
    /// Параметры подключения.
    /// </summary>
    protected Gardalor.RealTimeFrameProviding.ConnectionParameters conParams;

    public Gardalor.RealTimeFrameProviding.ConnectionParameters ConParams
    {
        get { return conParams; }
    }

    /// <summary>
    /// Параметры видео-подключения.
    /// </summary>
    protected Gardalor.RealTimeFrameProviding.SubStreamParameters subParams;

    public Gardalor.RealTimeFrameProviding.SubStreamParameters SubParams
    {
        get { return subParams; }
    }

    public Guid SessionId = Guid.NewGuid();

    public Guid RequestId = Guid.NewGuid();

    public AuthInfo Auth;

    /// <summary>
    /// Live constructor: keeps the sub-stream parameters, whose StreamType later picks main or
    /// additional tags, and takes the display name, narrow flag, credentials and channel id from
    /// the connection parameters.
    /// </summary>
    protected SubStreamBase(ConnectionParameters connParams, SubStreamParameters subParams)
    {
        this.conParams = connParams;
        this.subParams = subParams;
        // A DevTypeId with no entry in this lookup gets the label "dedicated" instead of failing.
        if (!AnalystSettingsRegistry._QLouM8MJeLaghkwlzD5pf5ZA5Fg._aI6Bb65wVVUkVEBk9a8IbtGjnGL.TryGetValue(connParams.DevTypeId, out string deviceTypeString))
        {
            deviceTypeString = "dedicated";
        }
        // GetType().Name is the concrete subclass, so a subclass MyStream with label dedicated
        // gives "SStype = MyStream, DevType = dedicated, Ip = " followed by the address.
        DisplayName = String.Format("SStype = {0}, DevType = {1}, Ip = {2}.", GetType().Name, deviceTypeString, connParams.Address);
        this.isNarrow = connParams.IsNarrow; //1 - Cлабый канал.
        NetCredential = new System.Net.NetworkCredential(connParams.Login, connParams.Password);
        ChannelGuid = connParams.Id;
    }

    /// <summary>
    /// Archive constructor: sets IsArchive and leaves this.subParams null. As a result, frames are
    /// tagged as archive and TryConnect logs only its "Proxy " prefix; the rest mirrors the live
    /// constructor.
    /// </summary>
    protected SubStreamBase(ConnectionParameters conParams, ArchiveSubStreamParameters subParams)
    {
        IsArchive = true;
        this.conParams = conParams;
        if (!AnalystSettingsRegistry._QLouM8MJeLaghkwlzD5pf5ZA5Fg._aI6Bb65wVVUkVEBk9a8IbtGjnGL.TryGetValue(conParams.DevTypeId, out string deviceTypeString))
        {
            deviceTypeString = "dedicated";
        }
        DisplayName = String.Format("SStype = {0}, DevType = {1}, Ip = {2}.", GetType().Name, deviceTypeString, conParams.Address);
        this.isNarrow = conParams.IsNarrow; //1 - Cлабый канал.
        NetCredential = new System.Net.NetworkCredential(conParams.Login, conParams.Password);
        ChannelGuid = conParams.Id;
    }

    #region Properties

    /// <summary>
    /// The public setter lets callers change the narrow-channel flag after construction; this class
    /// only stores it.
    /// </summary>
    public System.Boolean IsNarrow
    {
        get { return this.isNarrow; }
        set { this.isNarrow = value; }
    }

    /// <summary>
    /// Данные для авторизации.
    /// </summary>
    public System.Net.NetworkCredential Credential
    {
        get { return this.NetCredential; }
        set { this.NetCredential = value; }
    }

    private Boolean isNarrow; //1 - Cлабый канал.

    protected String StreamName;

    protected Int32 ChannelNumber;

    protected String DeviceAddress; //Адрес

    protected String ProxyAddress;

    /// <summary>
    /// Built from the connection login and password in both constructors; Credential can read or
    /// replace it.
    /// </summary>
    protected System.Net.NetworkCredential NetCredential; //авторизационные данные

    protected Int64 LastFrameTicks; // = 0

    protected Int64 LastReceivedTicks; // = 0

    /// <summary>
    /// Set true just before ReceiveFrames and cleared in the loop's finally block, so IsConnected
    /// is true only while ReadFrames runs.
    /// </summary>
    protected Boolean Connected = false; //Подключен ли сеть IP-камера.

    #endregion

    /// <summary>
    /// Subclasses call this for each video frame. Archive streams get Narhiv; live streams with no
    /// sub-stream parameters or a Main stream type get Video, and any other live stream gets
    /// AdditionalVideo.
    /// </summary>
    protected void RaiseVideoFrame(Gardalor.Frames.Video.RawVideoFrame frame)
    {
        FrameReceived = true;
        ChannelStreamTypes streamType;
        if (IsArchive)
        {
            streamType = ChannelStreamTypes.Narhiv;
        }
        else
        {
            if (subParams == null || subParams.StreamType == StreamTypes.Main)
            {
                streamType = ChannelStreamTypes.Video;
            }
            else
            {
                streamType = ChannelStreamTypes.AdditionalVideo;
            }
        }
        // Copies the delegate to a local first, so a subscriber removed on another thread between
        // the null check and Invoke cannot cause a null call.
        var handler = NewRawFrame;
        if (handler != null)
        {
            // Handlers run synchronously on the calling thread, so a slow subscriber delays the
            // loop that raised the frame.
            handler.Invoke(this, new Gardalor.IpDevices.NewRawFrameEventArgs(streamType, frame));
        }
    }

    /// <summary>
    /// Same tagging as RaiseVideoFrame, with the audio counterparts NarhivAudio, Audio and
    /// AdditionalAudio.
    /// </summary>
    protected void RaiseSoundFrame(Gardalor.Frames.Sound.RawSoundFrame frame)
    {
        FrameReceived = true;
        ChannelStreamTypes streamType;
        if (IsArchive)
        {
            streamType = ChannelStreamTypes.NarhivAudio;
        }
        else
        {
            if (subParams == null || subParams.StreamType == StreamTypes.Main)
            {
                streamType = ChannelStreamTypes.Audio;
            }
            else
            {
                streamType = ChannelStreamTypes.AdditionalAudio;
            }
        }
        var handler = NewRawFrame;
        if (handler != null)
        {
            handler.Invoke(this, new Gardalor.IpDevices.NewRawFrameEventArgs(streamType, frame));
        }
    }

    protected void OnNewRawEvent(RawEvent ev)
    {
        var handler = NewRawEvent;
        if (handler != null)
        {
            handler.Invoke(this, new Gardalor.IpDevices.NewEventEventArgs(ev));
        }
    }

    /// <summary>
    /// Raised on each failed connection attempt and whenever ReceiveFrames catches an exception, so
    /// subscribers may get it many times during one outage.
    /// </summary>
    protected void RaiseNoDataEvent()
    {
        OnNewRawEvent(new DeviceNoDataConnectionEvent());
    }

    public Boolean IsConnected
    {
        get { return Connected; }
    }

    /// <summary>
    /// Stamps the sequence number, sequence id and current UTC time onto a frame; because it is
    /// static, the caller keeps its own counter and sequence id.
    /// </summary>
    public static void InitFrame(RawFrameWrapper frame, Int64 numInSeq, Guid seqId)
    {
        frame.Id.NumInSeq = numInSeq;
        frame.Id.SeqId = seqId;
        frame.TimeStamp = DateTime.UtcNow;
    }

    #region SIGNALS

    public event NewRawFrameEventHandler NewRawFrame;

    public event NewRawEventHandler NewRawEvent;

    #endregion

    #region METHODS

    /// <summary>
    /// Запуск потока с получением данных с удалённой камеры.
    /// </summary>
    public void StartReceiving()
    {
        // Holds on to the old worker because StopReceiving nulls WorkerThread. The join of up to
        // 60 seconds here also waits for a live worker, since StopReceiving joins only archive
        // workers.
        System.Threading.Thread previousWorker = WorkerThread;
        StopReceiving();
        if (previousWorker != null && previousWorker.IsAlive)
        {
            previousWorker.Join(60000);
        }

        // The thread name carries Name and ChannelId so each worker can be told apart.
        WorkerThread =
            Gardalor.Util.ThreadUtils.CreateThread(RunConnectionLoop
            , String.Format(" {0}, SubStream Id = {1}", Name, ChannelId));

        WorkerThread.Start();
    }

    /// <summary>
    /// Остановка потока получения данных с удалённой камеры.
    /// </summary>
    public void StopReceiving()
    {
        // Interrupt wakes a worker from Sleep, and Abort then raises ThreadAbortException in it.
        // TryConnect, ReleaseConnection and HandleSoundFrame rethrow that exception, and the
        // loop's finally block still releases the connection.
        if (WorkerThread != null && WorkerThread.IsAlive)
        {
            WorkerThread.Interrupt();
            WorkerThread.Abort();

            // For archives the caller waits up to 60 seconds, so the worker's finally block can
            // close the connection before StopReceiving returns.
            if (IsArchive)
            {
                WorkerThread.Join(60000); //Добавлено для сохранения архива при выходе в монопольном режиме.
            }
        }
        // Cleared even if the join timed out; StartReceiving makes up for this by keeping its own
        // reference to the old worker.
        WorkerThread = null;
    }

    /// <summary>
    /// Информация о потоке камеры.
    /// </summary>
    public delegate void StreamInfoHandler(StreamTypes streamType, ChannelStreamTypes channelType, String info);

    #endregion

    #region Abstract methods

    /// <summary>
    /// Открытие сетевого соединения с видео-потоком камеры. 
    /// </summary>
    protected abstract Boolean OpenConnection();

    /// <summary>
    /// Освобождение всех ресурсов и закрытие сетевых соединений.
    /// </summary>
    protected abstract void CloseConnection();

    /// <summary>
    /// Overridable hook for sound frames handed in through HandleSoundFrame; the base does nothing
    /// with them.
    /// </summary>
    protected virtual void ProcessSoundFrame(Gardalor.Frames.Sound.RawSoundFrame frame)
    {
        //Пустое тело функции.
    }

    /// <summary>
    /// Public entry that shields callers from errors in ProcessSoundFrame. Thread aborts propagate,
    /// sub-stream, web and I/O errors are logged by message only, and anything else is logged with
    /// the full exception.
    /// </summary>
    public void HandleSoundFrame(Gardalor.Frames.Sound.RawSoundFrame frame)
    {
        try
        {
            ProcessSoundFrame(frame);
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch (Gardalor.ClientServer.ClientLib.SubStreamException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (System.Net.WebException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (System.IO.IOException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex
            , "Ошибка при освобождении ресурсов.");
        }
    }


    /// <summary>
    /// Получение видеопотока
    /// </summary>
    protected abstract void ReadFrames();

    protected abstract String GetStreamDescription();

    #endregion

    #region Private methods

    /// <summary>
    /// Logs the connection settings, then returns OpenConnection's result. Every exception except a
    /// thread abort is logged and turned into false, which RunConnectionLoop treats as one failed
    /// attempt to retry.
    /// </summary>
    private Boolean TryConnect()
    {
        try
        {
            // The password is written as *** while the login appears in quotes; with subParams
            // null only the prefix is logged.
            var logMsg = "Proxy " + ((subParams != null) ? ("StreamFormat: " + subParams.StreamFormat + ". " + "IsSoundOn: " + conParams.IsSoundOn + ". " + "ChannelNum: " + conParams.ChannelNum + ". " + "Login: '" + conParams.Login + "'. " + "Password: '***'. " + "Address: " + conParams.Address) : (""));
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(logMsg);

            return OpenConnection();
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch (System.Net.WebException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            return false;
        }
        catch (System.IO.IOException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            return false;
        }
        catch (Gardalor.ClientServer.ClientLib.SubStreamException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            return false;
        }
        catch (Gardalor.ClientServer.ClientLib.ServerConnectionException ex)
        {
            // Adds the address and the id, formatted with D as hyphenated digits, when conParams
            // is set; it is logged at debug level, unlike the catch-all below.
            var message = conParams != null ? String.Format("Network error while try connect in SubStream: " + "{0} ({1:D}). \r\n Error:\r\n  {2}", conParams.Address, conParams.Id, ex.Message) : String.Format("Network error while try connect in SubStream: \r\n{0}", ex.Message);
            LogHost.LogDebugException(ex, message);
            return false;
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex,
                String.Format("Ошибка при попытке подключения к камере."));
            return false;
        }
    }

    /// <summary>
    /// Runs CloseConnection from the loop's finally block; every failure except a thread abort is
    /// logged and swallowed, so a failed close does not stop the next reconnect.
    /// </summary>
    private void ReleaseConnection()
    {
        try
        {
            CloseConnection();
        }
        catch (System.Threading.ThreadAbortException)
        {
            throw;
        }
        catch (Gardalor.ClientServer.ClientLib.SubStreamException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (System.Net.WebException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (System.IO.IOException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex,
                String.Format("Ошибка при освобождении ресурсов."));
        }
    }

    /// <summary>
    /// Runs ReadFrames, which blocks for the life of the stream. Any exception it throws is logged
    /// and followed by a no-data event, and control then returns to RunConnectionLoop to close and
    /// reconnect.
    /// </summary>
    private void ReceiveFrames()
    {
        try
        {
            ReadFrames();
        }
        catch (Gardalor.ClientServer.ClientLib.SubStreamException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            RaiseNoDataEvent();
        }
        catch (System.Net.WebException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            RaiseNoDataEvent();
        }
        catch (System.IO.IOException ex)
        {
            Logger2._IXSc0z40wyicA69LUTOc0NISkseb(ex.Message);
            RaiseNoDataEvent();
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex
            , "Ошибка при получении кадров с камеры.");
            RaiseNoDataEvent();
        }
    }

    /// <summary>
    /// Worker body started by StartReceiving; ordinary exceptions are logged at the per-pass or
    /// outer level instead of leaving the thread.
    /// </summary>
    protected void RunConnectionLoop()
    {
        try
        {
            if (!IpDevicesCommon.SystemStarted)
            {
                // Polls at random intervals of 0 to 499 ms until the system reports it has
                // started, which spreads the checks of streams started together; an Interrupt
                // during this wait is ignored and polling goes on.
                var rng = new System.Random();
                while (!IpDevicesCommon.SystemStarted)
                {
                    try
                    {
                        System.Threading.Thread.Sleep(rng.Next(500));
                    }
                    catch (System.Threading.ThreadInterruptedException)
                    { }
                }
            }
            do
            {
                try
                {
                    try
                    {
                        // Live backoff trace: waits of 1000, 2000, 4000, 8000, 16000 and 32000 ms,
                        // then 32000 every time after, because doubling stops once the delay
                        // reaches MaxRetryDelay.
                        while (!TryConnect())
                        {
                            RaiseNoDataEvent();
                            // An archive gets one retry. After the first failure the delay equals
                            // the base, so it sleeps 1000 and doubles; the second failure sees
                            // 2000 > 1000 and throws, which ends the archive pass.
                            if (CurrentRetryDelay > BaseRetryDelay && IsArchive)
                            {
                                throw new Gardalor.ClientServer.ClientLib.SubStreamException("Не смог подключиться к архиву устройства");
                            }

                            try
                            {
                                // An Interrupt cuts this wait short and the next attempt starts at
                                // once; only Abort ends the loop.
                                System.Threading.Thread.Sleep(CurrentRetryDelay);
                            }
                            catch (System.Threading.ThreadInterruptedException)
                            {}
                            if (CurrentRetryDelay < MaxRetryDelay)
                            {
                                CurrentRetryDelay = CurrentRetryDelay * 2;
                            }
                        }
                        // Reset after a successful connect, so the next outage starts backoff from
                        // the base delay again.
                        CurrentRetryDelay = BaseRetryDelay;
                        Connected = true;
                        ReceiveFrames(); // Бесконечный цикл получения.
                        // A short pause after ReadFrames returns, before the release and a live
                        // reconnect, so a stream that ends at once does not reconnect in a tight
                        // loop.
                        System.Threading.Thread.Sleep(100);
                    }
                    finally
                    {
                        // Cleared before ReleaseConnection, so IsConnected is already false while
                        // the subclass closes.
                        if (Connected)
                        {
                            Connected = false;
                        }

                        ReleaseConnection();
                    }
                }
                catch (Exception ex)
                {
                    // Logs the failure of a whole pass, including the archive connect failure
                    // thrown above; a live stream then loops back and reconnects.
                    LogHost.LogException(ex
                    , "{337AD7E4-193C-434B-9BEA-E9F2F7ED3390}");
                }
            } while (!IsArchive);

            // Reached after the archive's single pass, because a live stream's do-while has no
            // normal exit; it tells subscribers that no more archive data will come.
            OnNewRawEvent(new DevicelArchiveEndOfDataEvent());
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex
            , "{D11B42C7-E984-43EA-9D79-0B8B4393059F}");
        }
    }

    #endregion

    protected System.Threading.Thread WorkerThread;

    /// <summary>
    /// Volatile, so writes made on the worker by the Raise methods are seen by reads on other
    /// threads; it starts true.
    /// </summary>
    protected volatile System.Boolean FrameReceived = true;

    /// <summary>
    /// Backoff delay in ms: RunConnectionLoop doubles it after each failed attempt while it is
    /// below MaxRetryDelay and resets it to BaseRetryDelay on success; subclasses can change all
    /// three.
    /// </summary>
    protected Int32 CurrentRetryDelay = 1000;

    protected Int32 BaseRetryDelay = 1000;

    protected Int32 MaxRetryDelay = 32000;

    protected Guid TraceId = Guid.NewGuid();

    protected Guid ErrorId = Guid.NewGuid();
}
