/*
 * Streams archived frames for a list of sources on a background thread, starting at startTime, and
 * passes each frame to a callback. Start launches WorkFunc through ThreadWrapper. WorkFunc opens
 * one feed per source, merges them through a channel sync, and pulls one item at a time until the
 * stream ends, a frame is later than finishTime, the thread is canceled or the worker is disposed.
 * The volatile isDisposed flag is set from another thread and checked between items. Exceptions
 * are logged and swallowed, so backupFinished is not called on failure.
 */
using Gardalor.Archiving;
using System;
using System.Collections.Generic;
using Gardalor.Util;

public class ArchiveBackupWorker : IDisposable
{
	#region Fields

	private readonly ArchiveFramesReceiverFabric receiverFabric;
	private readonly List<Guid> sourceIds;
	private readonly DateTime startTime;
	private readonly DateTime finishTime;
	private readonly bool recoveryMode;
	private readonly Action<Guid, ArchiveDataItem> frameDistribute;
	private readonly Action backupFinished;
	/// <summary>
	/// Dispose only sets this flag and does not wait, so the loop stops at its next check.
	/// </summary>
	private volatile bool isDisposed;

	#endregion Fields

	#region .ctor

	public ArchiveBackupWorker(
		ArchiveFramesReceiverFabric archiveFramesReceiverFabric,
		List<Guid> srcIds,
		DateTime startTime,
		DateTime finishTime,
		bool recoveryMode,
		Action<Guid, ArchiveDataItem> frameDistribute,
		Action backupFinished)
	{
		if (archiveFramesReceiverFabric == null)
		{
			throw new ArgumentNullException("archiveFramesReceiverFabric");
		}
		if (srcIds == null)
		{
			throw new ArgumentNullException("srcIds");
		}
		if (frameDistribute == null)
		{
			throw new ArgumentNullException("frameDistribute");
		}
		if (backupFinished == null)
		{
			throw new ArgumentNullException("backupFinished");
		}

		receiverFabric = archiveFramesReceiverFabric;
		sourceIds = srcIds;
		this.startTime = startTime;
		this.finishTime = finishTime;
		this.recoveryMode = recoveryMode;
		this.frameDistribute = frameDistribute;
		this.backupFinished = backupFinished;
	}

	#endregion .ctor

	#region Methods

	public void Start()
	{
		// Returns at once, while the work runs on the thread that ThreadWrapper starts.
		ThreadWrapper.Run(WorkFunc, "ArchiveBackupManager");
	}

	private void WorkFunc(ThreadArgs threadArgs)
	{
		try
		{
			var receivers = new Dictionary<int, IArchiveSearch>();

			// Each feed is keyed by its source's index in sourceIds, so key 0 is the first source
			// ID.
			for (int i = 0; i < sourceIds.Count; i++)
			{
				var receiver = new ArchiveChannelFeed(receiverFabric,
													  sourceIds[i], i, null);
				receivers.Add(i, receiver);
			}

			var archiveExpertChannelSync = new ArchiveExpertChannelsSync(
				receivers,
				true,
				1,
				false,
				NetworkHelper.DefaultChunkSize,
				Guid.NewGuid(),
				recoveryMode,
				startTime);

			var data = archiveExpertChannelSync.GetNextData();

			try
			{
				// A null result from GetNextData marks the end of the merged stream.
				while (threadArgs.IsNotCanceled && !isDisposed && data != null)
				{
					if (data.Data != null)
					{
						// The first frame later than finishTime ends the whole backup, but a frame
						// stamped exactly at finishTime is still distributed.
						if ((data.Data.frame != null) && (data.Data.frame.FrameWrapper.TimeStamp > finishTime))
						{
							break;
						}

						if (data.Data.frame != null)
						{
							// data.Data is disposed as soon as this callback returns, so the
							// callback must finish with it first.
							frameDistribute(data.Data.frame.SrcId, data.Data);
						}
						data.Data.Dispose();
					}

					data = archiveExpertChannelSync.GetNextData();
				}
			}
			finally
			{
				// After a break, a cancel or a dispose, data still holds an undisposed item, which
				// is released here.
				if (data != null)
				{
					if (data.Data != null)
					{
						data.Data.Dispose();
					}
				}
			}

			// A canceled but not disposed worker still signals completion.
			if (isDisposed == false)
			{
				backupFinished();
			}
		}
		catch(Exception ex)
		{
			ErrorLogger.LogError(ex, "uidfkmgdndfjk");
		}
	}

	public void Dispose()
	{
		isDisposed = true;
	}

	#endregion Methods
}
