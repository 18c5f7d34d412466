using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;
using Gardalor.NewArchive;
using Gardalor.Util;

/// <summary>
/// Базовый класс для всех контроллеров
/// воспроизведения видеопотоков записи и камер реального времени
/// </summary>
public abstract partial class ArchivePlayerBase : IDisposable, IArchivePlayer
{
	#region Нельзя изменять
	/// <summary>
	/// Fixed at construction and never reassigned, unlike SessionId, which callers may replace at
	/// any time.
	/// </summary>
	private readonly Guid requestId;
	/// <summary>
	/// Id запроса кадров
	/// </summary>
	public Guid SessionId
	{
		get
		{
			return sessionId;
		}
		set
		{
			sessionId = value;
		}
	}
	#endregion
	/// <summary>
	/// Each instance starts with a fresh random session id until a caller overwrites it.
	/// </summary>
	private Guid sessionId = Guid.NewGuid();
	/// <summary>
	/// Shared with LastFrameWithReqIdEx, so the kept frame and frameReceiver are guarded by the
	/// same lock.
	/// </summary>
	protected readonly object stateLock = new object();
	protected ArchiveFrameReceiverAction frameReceiver;
	protected readonly ObjectKeeper<FrameRequestDataWithLink> LastFrameWithReqIdEx;

	public Guid GetRequestId()
	{
		return requestId;
	}

	public ArchiveFrameReceiverAction GetFrameReceiver()
	{
		// Read under stateLock so callers see the receiver assigned under the same lock.
		lock(stateLock)
		{
			return frameReceiver;
		}
	}
	#region События

	/// <summary>
	/// Private so subscribers go through the Add/Remove methods and cannot raise or clear it from
	/// outside.
	/// </summary>
	private event Action<Guid, FrameRequestDataWithLink> FrameDelivered;

	public void AddFrameDelivered(Action<Guid, FrameRequestDataWithLink> handler)
	{
		FrameDelivered += handler;
	}

	public void RemoveFrameDelivered(Action<Guid, FrameRequestDataWithLink> handler)
	{
		FrameDelivered -= handler;
	}

	private event Action<Guid, FrameRequestDataWithLink> FrameDropped;

	public void AddFrameDropped(Action<Guid, FrameRequestDataWithLink> handler)
	{
		FrameDropped += handler;
	}

	public void RemoveFrameDropped(Action<Guid, FrameRequestDataWithLink> handler)
	{
		FrameDropped -= handler;
	}

	private event Action<Guid, DateTime, DateTime, List<VideoFragment>> FragmentsFound;

	public void AddFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler)
	{
		FragmentsFound += handler;
	}

	public void RemoveFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler)
	{
		FragmentsFound -= handler;
	}
	#endregion

	#region Конструкторы
	protected ArchivePlayerBase(Guid requestId)
	{
		this.requestId = requestId;
		LastFrameWithReqIdEx = new ObjectKeeper<FrameRequestDataWithLink>(stateLock);
	}
	#endregion

	/// <summary>
	/// Освобождение ресурсов
	/// </summary>
	public virtual void Dispose()
	{
		// Dropping all subscribers means frames raised after Dispose reach no handler and stay
		// referenced by no one.
		FrameDelivered = null;
		FrameDropped = null;
		FragmentsFound = null;
	}
	#region Методы
	protected void RaiseFrameDelivered(FrameRequestDataWithLink frame)
	{
		// Copied to a local first so an unsubscribe on another thread between the null check and
		// the call cannot cause a null invocation.
		Action<Guid, FrameRequestDataWithLink> evtFrameReceived = FrameDelivered;
		if (evtFrameReceived != null)
		{
			// Handlers receive sourceId, not requestId or SessionId.
			evtFrameReceived(sourceId, frame);
		}
	}

	protected void RaiseFrameDropped(FrameRequestDataWithLink frame)
	{
		Action<Guid, FrameRequestDataWithLink> evtPlayEndReached = FrameDropped;
		if (evtPlayEndReached != null)
		{
			evtPlayEndReached(sourceId, frame);
		}
	}

	/// <summary>
	/// videoFragments is passed to handlers as is, so every handler sees the same list instance.
	/// </summary>
	protected void RaiseFragmentsFound(DateTime fragmentStart, DateTime fragmentEnd, List<VideoFragment> videoFragments)
	{
		Action<Guid, DateTime, DateTime, List<VideoFragment>> evtFragmentsFounded = FragmentsFound;
		if (evtFragmentsFounded != null)
		{
			evtFragmentsFounded(sourceId, fragmentStart, fragmentEnd, videoFragments);
		}
	}

	/// <summary>
	/// Найти видеокадр по времени
	/// </summary>
	/// <param name="findTime"></param>
	public abstract void FindVideoFrame(DateTime findTime);

	/// <summary>
	/// Запуск воспроизведения
	/// </summary>
	/// <param name="forward"></param>
	/// <param name="speed"></param>
	/// <param name="canSkipFrames"></param>
	/// <param name="loadSound"></param>
	/// <param name="startTime"></param>
	/// <param name="forceOnlyIFrames"></param>
	/// <param name="forceOnlyIFromDb"></param>
	/// <param name="oneVideoFrameOnly"></param>
	/// <param name="maxBufferedFrames"></param>
	public abstract void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);
	public abstract bool IsPlaying
	{
		get;
	}

	/// <summary>
	/// Запросить обработку следующих кадров
	/// </summary>
	/// <param name="forward"></param>
	/// <param name="speed"></param>
	/// <param name="canSkipFrames"></param>
	/// <param name="loadSound"></param>
	/// <param name="maxSequentialCommands"></param>
	/// <param name="startTime"></param>
	/// <param name="forceOnlyIFrames"></param>
	/// <param name="forceOnlyIFromDb"></param>
	/// <param name="oneVideoFrameOnly"></param>
	/// <param name="maxBufferedFrames"></param>
	public abstract void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands
		, int maxBufferedFrames, Gardalor.NewArchive.SearchTypes searchType = Gardalor.NewArchive.SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false
		, bool oneVideoFrameOnly = false);

	public abstract bool IsBufferingFrames
	{
		get;
	}

	/// <summary>
	/// Получить следующие кадры для проигрывания
	/// </summary>
	/// <param name="forward"></param>
	/// <param name="speed"></param>
	/// <param name="canSkipFrames"></param>
	/// <param name="loadSound"></param>
	/// <param name="timeoutMs"></param>
	/// <param name="startTime"></param>
	/// <param name="forceOnlyIFrames"></param>
	/// <param name="forceOnlyIFromDb"></param>
	/// <param name="oneVideoFrameOnly"></param>
	/// <param name="maxBufferedFrames"></param>
	/// <param name="groupId"></param>
	public abstract FrameRequestDataWithLink GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound
		, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest
		, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

	/// <summary>
	/// Остановка проигрывания
	/// </summary>
	public abstract void Stop();

	public abstract bool IsFinished
	{
		get;
	}

	/// <summary>
	/// Запросить видеофрагменты
	/// </summary>
	public abstract void FindFragments(DateTime fromTime, DateTime toTime);
	#endregion
}
