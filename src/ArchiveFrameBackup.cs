/*
 * Replays archived frames from a list of sources on a background thread, passing each frame up to
 * an end time to a callback and then signalling completion. The constructor only null-checks and
 * stores its inputs. Start2 launches Run, and Dispose sets a stop flag that Run checks between
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;

using Gardalor.Archiving;
using Gardalor.Util;

public class ArchiveFrameBackup : IDisposable {
  private readonly IArchiveReceiverFactory _archiveFramesReceiverFactory;
  private readonly List<Guid> _srcIds;
  private readonly DateTime _begin;
  private readonly DateTime _end;
  private readonly bool _syncFlag;
  private readonly Action<Guid, ArchiveFrame> _frameDistribute;
  private readonly Action _backupFinished;
  /// <summary>
  /// Marked volatile because Dispose writes it on another thread while Run reads it once per item.
  /// </summary>
  private volatile bool _stopped;

  public ArchiveFrameBackup(IArchiveReceiverFactory archiveFramesReceiverFabric, List<Guid> srcIds, DateTime begin, DateTime end, bool syncFlag, Action<Guid, ArchiveFrame> frameDistribute, Action backupFinished) {

    if (archiveFramesReceiverFabric == null) {
      throw new ArgumentNullException(nameof(archiveFramesReceiverFabric));
    }

    if (srcIds == null) {
      throw new ArgumentNullException(nameof(srcIds));
    }

    if (frameDistribute == null) {
      throw new ArgumentNullException(nameof(frameDistribute));
    }

    if (backupFinished == null) {
      throw new ArgumentNullException(nameof(backupFinished));
    }

    _archiveFramesReceiverFactory = archiveFramesReceiverFabric;
    _srcIds = srcIds;
    _begin = begin;
    _end = end;
    _syncFlag = syncFlag;
    _frameDistribute = frameDistribute;
    _backupFinished = backupFinished;
  }

  public void Start2() {
    ThreadUtils.CreateThread(Run, "ArchiveBackupManager").Start();
  }

  private void Run() {
    try {
      var expertChannels = new Dictionary<int, IArchivePlayer>();

      int k = 0;
      foreach (var guid in _srcIds) {
        // Keys run from 0 to n-1 in list order, so a repeated Guid still gets its own channel.
        expertChannels.Add(k, new ArchiveReceiverPlayer(_archiveFramesReceiverFactory, guid, null));
        ++k;
      }

      var archiveHandler = new ArchiveExpertChannelsSync(
        expertChannels,
        true,
        1d,
        false,
        FrameKind.Any,
        Guid.NewGuid(),
        _syncFlag,
        _begin
      );

      var data = archiveHandler.GetNextData();
      try {
        // The loop ends when Dispose has set the flag or the sync source returns null. A frame
        // already being distributed still finishes.
        while (!_stopped && data != null) {
          if (data.Data != null) {
            // The comparison is strict, so a frame stamped exactly at _end is still distributed.
            // The first later frame ends the loop without being distributed.
            if (data.Data.frame != null && data.Data.frame.FrameWrapper.TimeStamp > _end) {
              break;
            }
            if (data.Data.frame != null) {
              _frameDistribute(data.Data.frame.SrcId, data.Data);
            }
            data.Data.Dispose();
          }
          data = archiveHandler.GetNextData();
        }
      } finally {
        // Releases the item still held when the loop exits early, for example after the break or
        // when the stop flag is seen right after a fetch.
        if (data != null && data.Data != null) {
          data.Data.Dispose();
        }
      }

      // A stopped run never reports completion, and an exception also skips this call because
      // control jumps to the catch.
      if (!_stopped) {
        _backupFinished();
      }

    } catch (Exception e) {
      ErrorLogger.Log(e, "uidfkmgdndfjk");
    }
  }

  public void Dispose() {
    _stopped = true;
  }
}
