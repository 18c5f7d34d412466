using System;
using System.Collections.Generic;
using System.Threading;
using Gardalor.Archiving;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IArchivePlayer: IDisposable {
  Guid GetRequestId();
  ArchiveFrameReceiverAction GetFrameReceiver();
  void AddFrameReceived(Action<Guid, ArchiveFrame> handler);
  void RemoveFrameReceived(Action<Guid, ArchiveFrame> handler);
  void AddFrameQueued(Action<Guid, ArchiveFrame> handler);
  void RemoveFrameQueued(Action<Guid, ArchiveFrame> handler);

  void FindVideoFrame(DateTime findTime);

  void AddFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler);
  void RemoveFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler);

  void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);

  bool IsPlaying { get; }

  void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

  bool IsRequestPending { get; }

  ArchiveFrame GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

  void Stop();
  bool IsPaused { get; }

  void FindFragments(DateTime fromTime, DateTime toTime);
}


public abstract partial class ArchivePlayerBase: IDisposable, IArchivePlayer {

  private readonly Guid _requestId;

  public Guid GetRequestId() {
    return _requestId;
  }

  public Guid SessionId { get; set; } = Guid.NewGuid();

  protected readonly object LockObject = new object();

  protected ArchiveFrameReceiverAction frameReceiver;

  public ArchiveFrameReceiverAction GetFrameReceiver() {
    lock (LockObject) return frameReceiver;
  }

  protected readonly ObjectKeeper<ArchiveFrame> LastFrameWithReqIdEx;

  private Action<Guid, ArchiveFrame> OnGotFrame;
  private Action<Guid, ArchiveFrame> OnGotRealFrame;
  private Action<Guid, DateTime, DateTime, List<VideoFragment>> OnFragments;

  /// <summary>
  /// The id handed to frame and fragment handlers (the source the player plays), set by the
  /// derived player.
  /// </summary>
  protected Guid DestinationId { get; set; }

  /// <summary>
  /// OnGotFrame and OnGotRealFrame are separate chains: "received" and "queued" subscribers are
  /// notified independently.
  /// </summary>
  public void AddFrameReceived(Action<Guid, ArchiveFrame> handler) {
    ChangeHandlers(ref OnGotFrame, current => (Action<Guid, ArchiveFrame>) Delegate.Combine(current, handler));
  }

  public void RemoveFrameReceived(Action<Guid, ArchiveFrame> handler) {
    ChangeHandlers(ref OnGotFrame, current => (Action<Guid, ArchiveFrame>) Delegate.Remove(current, handler));
  }

  public void AddFrameQueued(Action<Guid, ArchiveFrame> handler) {
    ChangeHandlers(ref OnGotRealFrame, current => (Action<Guid, ArchiveFrame>) Delegate.Combine(current, handler));
  }

  public void RemoveFrameQueued(Action<Guid, ArchiveFrame> handler) {
    ChangeHandlers(ref OnGotRealFrame, current => (Action<Guid, ArchiveFrame>) Delegate.Remove(current, handler));
  }

  public abstract void FindVideoFrame(DateTime findTime);

  /// <summary>
  /// Запускает получение архивного потока.
  /// </summary>
  /// <param name="forward">Направление увеличения времени видео.</param>
  /// <param name="speed">Скорость воспроизведения.</param>
  /// <param name="canSkipFrames">Если дистрибутор не успевает отсылать кадры, то кадры могут пропускаться.</param>
  /// <param name="loadSound">Загружать аудио или нет (только для AVAViewer).</param>
  /// <param name="maxBufferedFrames">Максимальное количество буферизованных кадров (резерв очереди). Для быстрого перемещения по архиву требуется небольшое число.</param>
  /// <param name="startTime">Время с которого будет воссроизведен поток по архиву.</param>
  /// <param name="forceOnlyIFrames">Отправлять только ключевые (I) кадры.</param>
  /// <param name="forceOnlyIFromDb">Отправлять только ключевые (I) кадры из базы данных.</param>
  /// <param name="oneVideoFrameOnly">Отправить один видеокадр.</param>
  public abstract void Play(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false, SearchTypes searchType = SearchTypes.Nearest);

  public abstract bool IsPlaying { get; }

  /// <summary>
  /// Запрос кадров архива на пересылку. Сами кадры сохраняются и их можно получить с помощью метода GetNextFrames.
  /// </summary>
  /// <param name="forward">Направление движения (вперед / назад).</param>
  /// <param name="speed">Скорость воспроизведения.</param>
  /// <param name="canSkipFrames">Может ли дистрибутор пропускать кадры, если они не успевают отправляться.</param>
  /// <param name="loadSound">Загружать аудио (только для AVAViewer).</param>
  /// <param name="maxSequentialCommands">Максимальное количество последовательных запросов кадров, которые будут ожидаться при вызове GetNextFrames. Если будет всего вызван 2-ой раз GetNextFrames, то ему будут отданы кадры только от первого вызова и в сумме может превышать maxSequentialCommands.</param>
  /// <param name="maxBufferedFrames">Максимальное количество буферизованных кадров (резерв очереди). Для быстрого перемещения по архиву требуется небольшое число.</param>
  /// <param name="startTime">Время с которого будет воссроизведен поток по архиву. null - запрос продолжается с предыдущего.</param>
  /// <param name="forceOnlyIFrames">Отправлять только ключевые (I) кадры.</param>
  /// <param name="forceOnlyIFromDb">Отправлять только ключевые (I) кадры из базы данных.</param>
  /// <param name="oneVideoFrameOnly">Отправить один видеокадр.</param>
  public abstract void RequestNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxSequentialCommands, int maxBufferedFrames, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

  public abstract bool IsRequestPending { get; }

  /// <summary>
  /// Возвращает кадры по запросу RequestNextFrames.
  /// </summary>
  /// <param name="groupId">Идентификатор группы кадров. Одной группой считаются кадры отправленные движком по одному запросу.</param>
  /// <param name="forceOnlyIFrames">Отправлять только ключевые (I) кадры.</param>
  /// <param name="forceOnlyIFromDb">Отправлять только ключевые (I) кадры из базы данных.</param>
  /// <param name="oneVideoFrameOnly">Отправить один видеокадр.</param>
  public abstract ArchiveFrame GetNextFrames(bool forward, double speed, bool canSkipFrames, bool loadSound, int maxBufferedFrames, int timeoutMs, Guid groupId, SearchTypes searchType = SearchTypes.Nearest, DateTime? startTime = null, bool forceOnlyIFrames = false, bool forceOnlyIFromDb = false, bool oneVideoFrameOnly = false);

  /// <summary>
  /// Останавливает дистрибуцию кадров и чистит очередь.
  /// </summary>
  public abstract void Stop();

  public abstract bool IsPaused { get; }

  public void AddFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler) {
    ChangeHandlers(ref OnFragments, current => (Action<Guid, DateTime, DateTime, List<VideoFragment>>) Delegate.Combine(current, handler));
  }

  public void RemoveFragmentsFound(Action<Guid, DateTime, DateTime, List<VideoFragment>> handler) {
    ChangeHandlers(ref OnFragments, current => (Action<Guid, DateTime, DateTime, List<VideoFragment>>) Delegate.Remove(current, handler));
  }

  public abstract void FindFragments(DateTime fromTime, DateTime toTime);

  /// <summary>
  /// The keeper shares LockObject, so reads of the last frame and of frameReceiver are serialized
  /// by the same lock.
  /// </summary>
  protected ArchivePlayerBase(Guid id) {
    _requestId = id;
    LastFrameWithReqIdEx = new ObjectKeeper<ArchiveFrame>(LockObject);
  }

  /// <summary>
  /// Clearing the handler fields drops subscriber references; a raise already in progress still
  /// completes with the snapshot it copied.
  /// </summary>
  public virtual void Dispose() {
    OnGotFrame = null;
    OnGotRealFrame = null;
    OnFragments = null;
  }

  protected void OnFrameReceived(ArchiveFrame frameWithReqId) {
    // Copy to a local before invoking so a concurrent Remove or Dispose that sets the field to
    // null between the check and the call cannot cause a null dereference.
    var onGotFrame = OnGotFrame;
    onGotFrame?.Invoke(DestinationId, frameWithReqId);
  }

  protected void OnFrameQueued(ArchiveFrame frameWithReqId) {
    var onGotFrame = OnGotRealFrame;
    onGotFrame?.Invoke(DestinationId, frameWithReqId);
  }

  protected void OnFragmentsFound(DateTime fromTime, DateTime toTime, List<VideoFragment> frags) {
    var onFragments = OnFragments;
    onFragments?.Invoke(DestinationId, fromTime, toTime, frags);
  }

  /// <summary>
  /// Lock-free update of a multicast delegate field: compute the new chain from a snapshot and
  /// publish it only if the field still holds that snapshot, otherwise retry with the value another
  /// thread wrote. This lets handlers be added or removed concurrently without taking LockObject
  /// and without losing a change.
  /// </summary>
  private static void ChangeHandlers<T>(ref T handlers, Func<T, T> change) where T : class {
    T original = handlers;
    T current;
    do {
      current = original;
      // change(current) is recomputed on every retry, so the combine or remove is always applied
      // to the latest chain rather than to a stale one.
      original = Interlocked.CompareExchange(ref handlers, change(current), current);
    } while (original != current);
  }
}
