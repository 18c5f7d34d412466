/*
 * Keeps two archive frame stores, _forwardStore and _backwardStore, and routes every query and
 * insert to whichever one is currently selected. The source switcher's ProviderChanged event
 * reselects the store from the new criteria's IsActive flag. HandleProviderChange then clears both
 * stores or moves frames from one to the other, depending on how IsActive and playback speed
 * changed. Last, the timestamp of the selected store's last picture is pushed back to the
 * switcher. Only the store reference is guarded by _syncRoot; calls on the store itself run
 * outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

internal class FrameReorderer : IDisposable
{
	private bool _disposed;

	/// <summary>
	/// Written by OnProviderChanged and read through GetStore, both under _syncRoot.
	/// </summary>
	private ArchiveFramesStorage _currentStore;

	private readonly FrameSourceSwitcher _sourceSwitcher;

	private readonly ArchiveFramesStorage _forwardStore;

	private readonly ArchiveFramesStorage _backwardStore;

	private readonly object _syncRoot = new object();

	public FrameReorderer(FrameSourceSwitcher sourceSwitcher)
	{
		_sourceSwitcher = sourceSwitcher;
		_forwardStore = new ArchiveFramesStorage(true);
		_backwardStore = new ArchiveFramesStorage(false);
		lock (_syncRoot)
		{
			_currentStore = _forwardStore;
		}
		_sourceSwitcher.ProviderChanged += OnProviderChanged;
	}

	public FrameRequestDataWithLink CurrentFrame => GetStore().LastPicture;

	public void Dispose()
	{
		if (_disposed)
		{
			return;
		}
		_disposed = true;
		_forwardStore.Dispose();
		_backwardStore.Dispose();
	}

	public void ClearStores()
	{
		ClearBothStores();
	}

	/// <summary>
	/// A null frame yields null. Without seek, a copy of the input is returned. With seek, the
	/// caller's flag is reset through ref and a copy of the store's closest frame is returned. The
	/// intermediate copies are disposed by the using blocks.
	/// </summary>
	public FrameRequestDataWithLink ResolveFrame(FrameRequestDataWithLink frame, ref bool seek)
	{
		using (FrameRequestDataWithLink copy = frame?.CreateTypedCopy())
		{
			if (copy == null)
			{
				return null;
			}
			if (!seek)
			{
				return copy.CreateTypedCopy();
			}
			seek = false;
			using (FrameRequestDataWithLink closest = GetStore().GetClosestFrame(copy))
			{
				return closest.CreateTypedCopy();
			}
		}
	}

	public bool HasPendingFrames()
	{
		return GetStore().HasEnoughFrames();
	}

	public bool IsEmpty()
	{
		return GetStore().HasNonPositiveGap();
	}

	public bool HasReadyFrames()
	{
		return GetStore().IsCloseToEnd();
	}

	public bool IsComplete()
	{
		// Forwards to TryMoveNext on the current store and returns whatever that call reports.
		return GetStore().TryMoveNext();
	}

	public bool NeedsRecovery()
	{
		return GetStore().HasNextFrame();
	}

	public FrameRequestDataWithLink TakeFrame()
	{
		return GetStore().GetNextFrame();
	}

	public FrameRequestDataWithLink PeekLatest()
	{
		return GetStore().GetCurrentFrame();
	}

	/// <summary>
	/// The filter captures the store once, so every frame in this call is checked against and added
	/// to the same store even if the provider changes meanwhile. Cleanup runs before any frame is
	/// added.
	/// </summary>
	public void AddFrames(List<FrameRequestDataWithLink> frames)
	{
		FrameFilter obj = new FrameFilter();
		obj.Owner = this;
		obj.Store = GetStore();
		obj.Store.Cleanup();
		foreach (FrameRequestDataWithLink frame in frames.Where(obj.Matches))
		{
			using (FrameRequestDataWithLink copy = frame.CreateTypedCopy())
			{
				obj.Store.AddFrame(copy);
			}
		}
	}

	private void OnProviderChanged(object sender, ProviderChangedEventArgs e)
	{
		ArchiveSearchCriteria previousId = e.OldProvider;
		ArchiveSearchCriteria currentId = e.NewProvider;
		// Active criteria select the forward store, and inactive criteria select the backward
		// store.
		ArchiveFramesStorage store = (currentId.IsActive ? _forwardStore : _backwardStore);
		lock (_syncRoot)
		{
			_currentStore = store;
		}
		// The store is swapped first, so SyncProviderTimestamp reads from the newly selected store
		// after any transfer made by HandleProviderChange.
		HandleProviderChange(previousId, currentId);
		SyncProviderTimestamp();
	}

	private void SyncProviderTimestamp()
	{
		DateTime value;
		if (!TryGetLastTimestamp(out value))
		{
			return;
		}
		ArchiveSearchCriteria criteria = _sourceSwitcher.GetProvider();
		criteria = criteria.WithTimeStamp(value);
		_sourceSwitcher.SetProvider(criteria, false);
	}

	/// <summary>
	/// Returns false when the store has no frames or its last picture lacks a frame wrapper.
	/// </summary>
	private bool TryGetLastTimestamp(out DateTime timestamp)
	{
		ArchiveFramesStorage store = GetStore();
		if (!store.HasFrames())
		{
			timestamp = default(DateTime);
			return false;
		}
		using (FrameRequestDataWithLink lastPicture = store.LastPicture)
		{
			if ((lastPicture == null) || (lastPicture.frame?.FrameWrapper == null))
			{
				timestamp = default(DateTime);
				return false;
			}
			timestamp = lastPicture.frame.FrameWrapper.TimeStamp;
			return true;
		}
	}

	private ArchiveFramesStorage GetStore()
	{
		ArchiveFramesStorage store;
		lock (_syncRoot)
		{
			store = _currentStore;
		}
		return store;
	}

	/// <summary>
	/// Nothing happens when there is no previous provider or when speed and IsActive both match.
	/// Among active-to-active speed changes, 2 to 4 keeps the frames (both below 5) and 8 to 16
	/// keeps them (both at least 5 and rising), while 16 to 8 or 4 to 8 clears both stores. Going
	/// from inactive to active at the same speed of 8 moves frames from the backward store into the
	/// forward store.
	/// </summary>
	private void HandleProviderChange(ArchiveSearchCriteria previous, ArchiveSearchCriteria current)
	{
		if ((previous == null) || previous.MatchesPlaybackSpeedAndIsActive(current))
		{
			return;
		}
		if (!current.IsActive)
		{
			ClearBothStores();
		}
		else if (previous.MatchesIsActive(current) && !previous.MatchesPlaybackSpeed(current))
		{
			if ((current.IsActive && previous.IsActive) && (current.PlaybackSpeed < 5d) && (previous.PlaybackSpeed < 5d))
			{
				return;
			}
			if ((current.IsActive && previous.IsActive) && (current.PlaybackSpeed >= 5d) && (previous.PlaybackSpeed >= 5d) && (current.PlaybackSpeed > previous.PlaybackSpeed))
			{
				return;
			}
			if (!current.IsActive && !previous.IsActive && (current.PlaybackSpeed > previous.PlaybackSpeed))
			{
				return;
			}
			ClearBothStores();
		}
		else if (!previous.MatchesIsActive(current))
		{
			if (!previous.MatchesPlaybackSpeed(current))
			{
				ClearBothStores();
			}
			else if (current.IsActive && (current.PlaybackSpeed < 5d))
			{
				ClearBothStores();
			}
			else if (current.IsActive && (current.PlaybackSpeed >= 5d))
			{
				TransferFrames(_backwardStore, _forwardStore);
			}
			else
			{
				TransferFrames(_forwardStore, _backwardStore);
			}
		}
	}

	/// <summary>
	/// The target is emptied first and the source last. The source's current timestamp is captured
	/// before the move, so the target can seek back to the same playback position.
	/// </summary>
	private void TransferFrames(ArchiveFramesStorage source, ArchiveFramesStorage target)
	{
		target.ClearFrames();
		DateTime? dateTime = null;
		if (source.HasFrames())
		{
			using (FrameRequestDataWithLink current = source.GetCurrentFrame())
			{
				dateTime = current.frame?.FrameWrapper.TimeStamp;
			}
		}
		foreach (FrameRequestDataWithLink item in source.FrameSequence.Reverse())
		{
			// Each item is disposed after its check and possible AddFrame, whether or not it was
			// kept.
			using (item)
			{
				if (ShouldKeep(target, item))
				{
					target.AddFrame(item);
				}
			}
		}
		if (dateTime.HasValue)
		{
			target.TrySeekTimestamp(dateTime.Value);
		}
		source.ClearFrames();
	}

	/// <summary>
	/// The forward store accepts everything. The backward store accepts only pictures that are
	/// complete or frameless, MJPEG, or I-frames.
	/// </summary>
	private bool ShouldKeep(ArchiveFramesStorage store, FrameRequestDataWithLink frame)
	{
		if (store.IsForward)
		{
			return true;
		}
		if (frame.FrameType != FrameTypes.Picture)
		{
			return false;
		}
		if (FrameExtensions.IsCompleteOrNoFrame(frame))
		{
			return true;
		}
		if (frame.frame.FrameWrapper.IsMjpeg())
		{
			return true;
		}
		return frame.frame.FrameWrapper.IsIFrame();
	}

	private void ClearBothStores()
	{
		_forwardStore.ClearFrames();
		_backwardStore.ClearFrames();
	}

	/// <summary>
	/// Binds an owner and a fixed store so ShouldKeep can be used as a Where predicate in
	/// AddFrames.
	/// </summary>
	private sealed class FrameFilter
	{
		public FrameReorderer Owner;

		public ArchiveFramesStorage Store;

		internal bool Matches(FrameRequestDataWithLink frame)
		{
			return Owner.ShouldKeep(Store, frame);
		}
	}
}
