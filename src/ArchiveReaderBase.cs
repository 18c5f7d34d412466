/*
 * Base for archive readers: it owns the export header and per-id lookup tables of time ranges and
 * link pairs that derived readers fill, exposes the header's channels read-only, and offers
 * logging gated by a flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gardalor;
using Gardalor.Util;

public abstract class ArchiveReaderBase : IDisposable, IConnectionHandle
{
	protected readonly ExportHeader ArchiveInfo = new ExportHeader();
	protected readonly System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<TimeRange>>
		TimeRangesById = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<TimeRange>>();

	protected readonly System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<LinkPair>>
		SecondItemListsById = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<LinkPair>>();

	protected readonly System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<LinkPair>>
		ThirdItemListsById = new System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<LinkPair>>();

	protected IMcLogger Logger = LogHost.GetLogger2("Mcm");
	protected bool loggingEnabled = false;

	public TimeSpan Duration()
	{
		return ArchiveInfo.TimeZoneOffset;
	}

	public ReadOnlyCollection<ArchivedChannel> Items()
	{
		// The wrapper is a live view, so later changes to the header's channel list show through
		// it.
		return new ReadOnlyCollection<ArchivedChannel>(ArchiveInfo.Channels);
	}

	public abstract void Close();
	public abstract void Dispose();

	protected void LogIfEnabled(string str)
	{
		// loggingEnabled starts false, so nothing is logged until a derived reader sets it.
		if (loggingEnabled)
		{
			Logger.LogInfo(str);
		}
	}
}
