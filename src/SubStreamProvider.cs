/*
 * Runs one device channel on a background thread and republishes its frames and events to
 * subscribers. Start replaces any running worker with one running DoWork, which waits until the
 * system has started and then loops: connect with a growing retry delay, receive frames until that
 * ends or fails, and close the connection. Derived classes supply the open, close and receive
 * steps and publish data through RaiseVideoFrame, RaiseSoundFrame and OnNewRawEvent. A live
 * provider keeps reconnecting until cancelled, while an archive provider runs one pass and then
 * reports end of data.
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

public abstract class SubStreamProvider
{
	protected readonly bool IsArchive;

	private bool _narrowMode;

	protected string ExtraInfo;

	protected int Retries;

	protected string Url;

	protected string ServerName;

	protected NetworkCredential Credentials;

	protected Guid ChannelGuid;

	protected string DisplayName;

	protected ConnectionParameters conParams;

	protected SubStreamParameters subParams;

	protected long StartTicks;

	protected long EndTicks;

	public AuthInfo AuthInfo;

	protected ThreadWrapper WorkerThread;

	protected bool SessionActive;

	protected abstract bool OpenConnection();

	protected abstract void CloseConnection();

	protected abstract void ReceiveFrames(CancellationToken cancelToken);

	protected abstract string GetSourceDescription();

	public Guid ChannelId
	{
		get
		{
			return ChannelGuid;
		}
	}

	public string Name
	{
		get
		{
			return DisplayName;
		}
	}

	public ConnectionParameters ConParams
	{
		get
		{
			return conParams;
		}
	}

	public SubStreamParameters SubParams
	{
		get
		{
			return subParams;
		}
	}

	protected SubStreamProvider(ConnectionParameters conParams, SubStreamParameters subParams)
        : this(conParams)
    {
        this.subParams = subParams;
	}

	/// <summary>
	/// subParams is not stored here and stays null, so archive frames get their channel type from
	/// IsArchive and TryConnect logs no stream details.
	/// </summary>
	protected SubStreamProvider(ConnectionParameters conParams, ArchiveSubStreamParameters subParams)
        : this(conParams)
    {
		IsArchive = true;
    }

    public Dictionary<StreamTypes, Guid> StreamIds = new Dictionary<StreamTypes, Guid>();

	/// <summary>
	/// Set to true by each raised frame on the worker thread; volatile so other threads see the
	/// latest write without locking.
	/// </summary>
	protected volatile bool HasFrames = true;

	/// <summary>
	/// Delay in milliseconds between connect attempts; it doubles after each failure while below
	/// MaxRetryDelay (1000, 2000, 4000, 8000, 16000, 32000, then stays at 32000) and is reset to
	/// MinRetryDelay after a successful connect.
	/// </summary>
	protected int CurrentRetryDelay = 1000;

	protected int MinRetryDelay = 1000;

	protected int MaxRetryDelay = 32000;

	protected Guid SessionId = Guid.NewGuid();

	protected Guid RequestId = Guid.NewGuid();

    /// <summary>
    /// Shared by both public constructors; an unknown device type id falls back to "dedicated" in
    /// DisplayName, and every StreamTypes value gets its own fresh id.
    /// </summary>
    private SubStreamProvider(ConnectionParameters connectionParams)
    {
		conParams = connectionParams;
		if (!AppLauncher.PluginHost.DeviceTypeNames.TryGetValue(conParams.DevTypeId, out var devTypeName))
		{
			devTypeName = "dedicated";
		}
		DisplayName = $"SStype = {GetType().Name}, DevType = {devTypeName}, Ip = {conParams.Address}.";
        _narrowMode = conParams.IsNarrow;
        Credentials = new NetworkCredential(conParams.Login, conParams.Password);
        ChannelGuid = conParams.Id;
		foreach (StreamTypes streamType in Enum.GetValues(typeof(StreamTypes)))
		{
			StreamIds[streamType] = Guid.NewGuid();
        }
	}

	public bool NarrowMode
	{
		get
		{
            return _narrowMode;
		}
		set
		{
            _narrowMode = value;
		}
	}

	public NetworkCredential Credential
	{
		get
		{
            return Credentials;
		}
		set
		{
            Credentials = value;
		}
	}

	/// <summary>
	/// The old worker is captured before Stop clears the field, so a live worker, which Stop does
	/// not wait for, still gets up to 60 seconds to exit before the new thread starts.
	/// </summary>
	public void Start()
	{
		ThreadWrapper previousWorker = WorkerThread;
		Stop();
		if (previousWorker != null && previousWorker.IsAlive)
		{
			previousWorker.Join(60000);
		}
		WorkerThread = ThreadWrapper.Run(DoWork, $" {Name}, SubStream Id = {ChannelId}", ThreadUtils.ThreadMaxStackSize);
	}

	/// <summary>
	/// Only archive workers are joined here, for up to 60 seconds; the field is cleared in every
	/// case so a later Start begins fresh.
	/// </summary>
	public void Stop()
    {
		if (WorkerThread != null && WorkerThread.IsAlive)
        {
			WorkerThread.InterruptAndStop();
			if (IsArchive)
            {
				WorkerThread.Join(60000);
			}
		}
		WorkerThread = null;
	}

	public event NewRawFrameEventHandler NewRawFrame;

	public event NewRawEventHandler NewRawEvent;

	protected void RaiseVideoFrame(RawVideoFrame frame)
	{
        HasFrames = true;
		ChannelStreamTypes channelType;
		if (!IsArchive)
		{
			// With null subParams the nullable is empty and the default StreamTypes value is the
			// one mapped.
			channelType = (subParams?.StreamType).GetValueOrDefault().ToVideoChannelStreamType();
		}
		else
		{
			channelType = ChannelStreamTypes.VideoArchive;
		}
		this.NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(channelType, frame));
	}

	protected void RaiseSoundFrame(RawSoundFrame frame)
	{
        HasFrames = true;
		ChannelStreamTypes channelType;
		if (!IsArchive)
		{
			channelType = (subParams?.StreamType).GetValueOrDefault().ToSoundChannelStreamType();
		}
		else
		{
			channelType = ChannelStreamTypes.SoundArchive;
		}
		this.NewRawFrame?.Invoke(this, new NewRawFrameEventArgs(channelType, frame));
	}

	protected void OnNewRawEvent(RawEvent ev)
	{
		this.NewRawEvent?.Invoke(this, new NewEventEventArgs(ev));
	}

	protected void RaiseNoDataEvent()
	{
		OnNewRawEvent(new DeviceNoDataConnectionEvent());
	}

	public bool IsSessionActive
	{
		get
		{
            return SessionActive;
		}
	}

	/// <summary>
	/// Stamps the frame with its place in the sequence and the current UTC time.
	/// </summary>
	public static void InitFrame(RawFrameWrapper frame, long numInSeq, Guid seqId)
	{
		frame.Id.NumInSeq = numInSeq;
		frame.Id.SeqId = seqId;
		frame.TimeStamp = DateTime.UtcNow;
	}

	/// <summary>
	/// Logs the connection settings with the password masked, then returns OpenConnection's result;
	/// expected network, IO and stream errors become false so DoWork retries, while
	/// ThreadAbortException is rethrown so an abort is not swallowed.
	/// </summary>
	private bool TryConnect()
	{
		try
		{
            ErrorLogger.LogInfo("Proxy " + ((subParams != null) ? ("StreamFormat: " + subParams.StreamFormat + ". IsSoundOn: " + conParams.IsSoundOn + ". ChannelNum: " + conParams.ChannelNum + ". Login: '" + conParams.Login + "'. Password: '***'. Address: " + conParams.Address) : ""));
			return OpenConnection();
		}
		catch (ThreadAbortException)
		{
			throw;
		}
		catch (WebException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
			return false;
		}
		catch (IOException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
			return false;
		}
		catch (SubStreamException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
			return false;
		}
		catch (ServerConnectionException ex)
		{
            ErrorLogger.LogWarning(ex, (conParams != null) ? $"Network error while try connect in SubStream: {conParams.Address} ({conParams.Id:D}). \r\n Error:\r\n  {ex.Message}" : $"Network error while try connect in SubStream: \r\n{ex.Message}");
			return false;
		}
		catch (Exception exc)
		{
            ErrorLogger.LogError(exc, "Ошибка при попытке подключения к камере.");
			return false;
		}
	}

	/// <summary>
	/// Logs rather than throws, so a failing close cannot escape the finally block in DoWork.
	/// </summary>
	private void SafeCloseConnection()
	{
		try
		{
			CloseConnection();
		}
		catch (ThreadAbortException)
		{
			throw;
		}
		catch (SubStreamException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (WebException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (IOException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (Exception exc)
		{
            ErrorLogger.LogError(exc, "Ошибка при освобождении ресурсов.");
		}
	}

	protected virtual void OnSoundFrame(RawSoundFrame frame)
    {

	}

	/// <summary>
	/// Public entry point for sound sent to the device; errors from the OnSoundFrame override are
	/// logged and never reach the caller.
	/// </summary>
	public void PushSoundFrame(RawSoundFrame frame)
	{
		try
		{
			OnSoundFrame(frame);
		}
		catch (ThreadAbortException)
		{
			throw;
		}
		catch (SubStreamException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (WebException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (IOException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
		}
		catch (Exception exc)
		{
            ErrorLogger.LogError(exc, "Ошибка при освобождении ресурсов.");
		}
	}

	/// <summary>
	/// Any failure while receiving ends the session with a no-data event instead of an exception,
	/// so DoWork goes on to close and reconnect.
	/// </summary>
	private void SafeReceiveFrames(CancellationToken cancelToken)
	{
		try
		{
			ReceiveFrames(cancelToken);
		}
		catch (SubStreamException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
            RaiseNoDataEvent();
		}
		catch (WebException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
            RaiseNoDataEvent();
		}
		catch (IOException ex)
		{
            ErrorLogger.LogInfo(ex.Message);
            RaiseNoDataEvent();
		}
		catch (Exception exc)
		{
            ErrorLogger.LogError(exc, "Ошибка при получении кадров с камеры.");
            RaiseNoDataEvent();
		}
	}

	protected void DoWork(ThreadArgs threadArgs)
	{
		try
		{
			CancellationToken cancelToken = threadArgs.CancellationToken;
			// Before the first connect, the worker polls at random intervals under 500 ms until
			// the system has started or cancellation is requested; an interrupt only wakes the
			// sleep early.
			if (!IpDevicesCommon.SystemStarted)
			{
				Random random = new Random();
				while (!cancelToken.IsCancellationRequested)
				{
					if (IpDevicesCommon.SystemStarted)
					{
						break;
					}
					try
					{
						Thread.Sleep(random.Next(500));
					}
					catch (ThreadInterruptedException)
					{
					}
				}
			}
			while (!cancelToken.IsCancellationRequested)
			{
				try
				{
					try
					{
						// Each failed attempt raises a no-data event, sleeps CurrentRetryDelay,
						// then doubles it.
						while (!cancelToken.IsCancellationRequested && !TryConnect())
						{
							if (cancelToken.IsCancellationRequested)
							{
								break;
							}
							RaiseNoDataEvent();
							// Archive gets two attempts: the first fails at 1000 ms, which is not
							// above MinRetryDelay, and sleeps; the delay becomes 2000, so a second
							// failure throws to the outer catch.
							if (CurrentRetryDelay > MinRetryDelay && IsArchive)
							{
								throw new SubStreamException("Не смог подключиться к архиву устройства");
							}
							try
							{
								Thread.Sleep(CurrentRetryDelay);
							}
							catch (ThreadInterruptedException)
							{
							}
							if (CurrentRetryDelay < MaxRetryDelay)
							{
								CurrentRetryDelay *= 2;
							}
						}
						// Reached after a successful connect or on cancellation; the delay is
						// reset so the next outage starts retrying at the minimum again.
						CurrentRetryDelay = MinRetryDelay;
                        SessionActive = true;
						SafeReceiveFrames(cancelToken);
						if (cancelToken.IsCancellationRequested)
						{
							return;
						}
						// A short pause before reconnecting when receiving ended without
						// cancellation.
						Thread.Sleep(100);
					}
					finally
					{
						// Runs on every exit from the session, including the return on
						// cancellation, so IsSessionActive is cleared and the connection closed
						// each time.
						if (SessionActive)
						{
                            SessionActive = false;
						}
						SafeCloseConnection();
					}
				}
				catch (Exception exc)
				{
					ErrorLogger.LogError(exc, "{337AD7E4-193C-434B-9BEA-E9F2F7ED3390}");
				}
				// An archive provider runs one session, whether it succeeded or threw, then
				// reports end of data and stops the loop.
				if (IsArchive)
				{
					OnNewRawEvent(new DevicelArchiveEndOfDataEvent());
					break;
				}
			}
		}
		catch (Exception exc)
		{
            ErrorLogger.LogError(exc, "{D11B42C7-E984-43EA-9D79-0B8B4393059F}");
		}
	}

	public delegate void StreamInfoHandler(StreamTypes streamType, ChannelStreamTypes channelType, string info);
}
