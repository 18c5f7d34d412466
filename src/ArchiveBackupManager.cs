/*
 * Replays archived frames from a set of sources over a time window on a background thread, hands
 * each frame to a caller callback, and signals when it is done. Start launches WorkFunc. WorkFunc
 * wraps one receiver per source in a synchronizing channel reader positioned at fromTime and pulls
 * results in order until the end time passes, the worker is canceled, Dispose is called, or the
 * reader returns null. Dispose only raises a flag that the loop checks between results.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Gardalor;
using Gardalor.Util;
using Gardalor.Archiving;

public class ArchiveBackupManager : IDisposable
{
	readonly IFramesReceiverFactory receiverFabric;
	readonly List<Guid> sourceIds;
	readonly DateTime fromTime;
	readonly DateTime toTime;
	readonly bool playMode;
	readonly Action<Guid, FrameRequestDataWithLink> frameDistribute;
	readonly Action backupFinished;

	/// <summary>
	/// Volatile so the worker thread sees a Dispose call made on another thread.
	/// </summary>
	volatile bool isDisposed = false; 

	public ArchiveBackupManager(IFramesReceiverFactory archiveFramesReceiverFabric, List<Guid> srcIds, DateTime from, DateTime to, bool playMode, Action<Guid, FrameRequestDataWithLink> frameDistribute, Action backupFinished)
	{
		if (archiveFramesReceiverFabric == null) { throw new ArgumentNullException("archiveFramesReceiverFabric"); }
		if (srcIds == null) { throw new ArgumentNullException("srcIds"); }
		if (frameDistribute == null) { throw new ArgumentNullException("frameDistribute"); }
		if (backupFinished == null) { throw new ArgumentNullException("backupFinished"); }

		receiverFabric = archiveFramesReceiverFabric;
		sourceIds = srcIds;
		fromTime = from;
		toTime = to;
		this.playMode = playMode;
		this.frameDistribute = frameDistribute;
		this.backupFinished = backupFinished;
	}

	public void Start()
	{
		ThreadWrapper.Run(WorkFunc, "ArchiveBackupManager");
	}

	void WorkFunc(ThreadArgs threadArgs)
	{
		try
		{
			System.Collections.Generic.Dictionary<int, IArchiveNavigator> archiveChannels = new System.Collections.Generic.Dictionary<int, IArchiveNavigator>();

			// Channels are keyed by their index in sourceIds, so key 0 stands for sourceIds[0].
			for (int i = 0; i < sourceIds.Count; ++i)
			{
				PlaceArchiveFrameReceiver archiveFramesReceiverWithoutMetadata =
					new PlaceArchiveFrameReceiver(
							receiverFabric,
							sourceIds[i],
							i,
							null);

				archiveChannels.Add(i, archiveFramesReceiverWithoutMetadata);
			}

			ArchiveExpertChannelsSync archiveExpertChannels =
				new ArchiveExpertChannelsSync(
						archiveChannels,
						true,
						1.0,
						false,
						HttpHelper.DefaultBufferSize,
						Guid.NewGuid(),
						playMode,
						fromTime);

			ArchiveChannelsSyncResult<FrameRequestDataWithLink> archiveChannelsSyncResult = archiveExpertChannels.GetNextData();

			try
			{
				while (threadArgs.IsNotCanceled && !isDisposed && archiveChannelsSyncResult != null)
				{
					if (archiveChannelsSyncResult.Data != null)
					{
						// The first frame stamped later than toTime ends the replay, while a frame
						// stamped exactly at toTime is still delivered.
						if (archiveChannelsSyncResult.Data.frame != null && archiveChannelsSyncResult.Data.frame.FrameWrapper.TimeStamp > toTime)
						{
							break;
						}
						if (archiveChannelsSyncResult.Data.frame != null)
						{
							frameDistribute(archiveChannelsSyncResult.Data.frame.SrcId, archiveChannelsSyncResult.Data);
						}

						// Data is disposed as soon as the callback returns, so the callback must
						// not keep it for later use.
						archiveChannelsSyncResult.Data.Dispose();
					}

					archiveChannelsSyncResult = archiveExpertChannels.GetNextData();
				}
			}
			finally
			{
				// Disposes the result left over when the loop breaks, throws, or stops after
				// fetching a new result on cancellation or Dispose.
				if (archiveChannelsSyncResult != null && archiveChannelsSyncResult.Data != null)
				{
					archiveChannelsSyncResult.Data.Dispose();
				}
			}

			// Also reached after cancellation, so backupFinished fires unless Dispose was called;
			// an exception skips it and is only logged.
			if (!isDisposed)
			{
				backupFinished();
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "uidfkmgdndfjk");
		}
	}

	public void Dispose()
	{
		isDisposed = true;
	}
}
