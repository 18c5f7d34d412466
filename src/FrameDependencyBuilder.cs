/*
 * Builds frame requests that carry a frame together with its array of dependency frames
 * (FrameWithDepends). SplitDependencies breaks a request into one request per dependency, or keeps
 * only the last one through TakeLastDependency when the wrapper is not a dependent frame and the
 * source stream has B-frames. RecoverDependencies works on an ordered list of requests. It walks
 * back from a target index to the nearest picture with a complete frame reference, gathers every
 * picture's dependencies up to the target, and for B-frame streams pads the result to four
 * entries. TryPadDependencies and AddFrameVirtualDependenciesForStreamWithBFrameIfNeed both pad by
 * repeating the first entry.
 */
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.Archiving;

internal static class FrameDependencyBuilder
{
	public static List<FrameRequestDataWithLink> SplitDependencies(FrameRequestDataWithLink frameData)
	{
		// Requests that are complete or carry no frame are not split and come back as a single
		// typed copy.
		if (FrameExtensions.IsCompleteOrNoFrame(frameData))
		{
			return new List<FrameRequestDataWithLink> { frameData.CreateTypedCopy() };
		}
		int dependsCount = frameData.frame.FrameWithDepends.Length;
		if (dependsCount == 1)
		{
			return new List<FrameRequestDataWithLink> { frameData.CreateTypedCopy() };
		}
		RawFrameWrapper frameWrapper = frameData.frame.FrameWrapper;
		// Only the last dependency matters for a non-dependent frame from a stream that has
		// B-frames.
		bool keepLastOnly = !frameWrapper.IsDependentFrame() && frameWrapper.IsSourceStreamHasBFrames;
		// Here dependsCount is either 0 or at least 2. With 0 and keepLastOnly false, the loop
		// below runs zero times and an empty list is returned.
		if ((dependsCount > 0) & keepLastOnly)
		{
			return new List<FrameRequestDataWithLink> { TakeLastDependency(frameData) };
		}
		Guid srcId = frameData.frame.SrcId;
		List<FrameRequestDataWithLink> list = new List<FrameRequestDataWithLink>(dependsCount);
		RawFrameWrapper[] frameWithDepends = frameData.frame.FrameWithDepends;
		// Each dependency becomes its own request whose physical link starts a new chain (null
		// parent) and has no end-of-archive flag. For example, three dependencies at t1, t2 and t3
		// give three requests linked to t1, t2 and t3.
		for (int i = 0; i < dependsCount; i++)
		{
			FrameRef frame = new FrameRef(frameWithDepends[i], srcId);
			FrameLink physicLink = new FrameLink(srcId, frameWithDepends[i].TimeStamp, null);
			list.Add(new FrameRequestDataWithLink(frameData.reqId, frameData.FrameType, frame, physicLink, null));
		}
		return list;
	}

	public static FrameRequestDataWithLink TakeLastDependency(FrameRequestDataWithLink frameData)
	{
		if (FrameExtensions.IsCompleteOrNoFrame(frameData))
		{
			return frameData.CreateTypedCopy();
		}
		RawFrameWrapper[] frameWithDepends = frameData.frame.FrameWithDepends;
		if (frameWithDepends.Length == 1)
		{
			return frameData.CreateTypedCopy();
		}
		Guid srcId = frameData.frame.SrcId;
		RawFrameWrapper frameWrapper = frameWithDepends.Last();
		FrameRef frame = new FrameRef(frameWrapper, srcId);
		// The new link chains to the original request's physical link, so the origin stays
		// reachable from the single kept dependency.
		FrameLink physicLink = new FrameLink(srcId, frameWrapper.TimeStamp, frameData.Link.physicLink);
		return new FrameRequestDataWithLink(frameData.reqId, frameData.FrameType, frame, physicLink, frameData.IsEndOfArchive);
	}

	/// <summary>
	/// Any exception is logged with the index and list size, and the method then returns null
	/// instead of throwing.
	/// </summary>
	public static FrameRequestDataWithLink RecoverDependencies(int index, IReadOnlyList<FrameRequestDataWithLink> frames)
	{
		try
		{
			int i = index;
			if (FrameExtensions.IsCompleteOrNoFrame(frames[i]))
			{
				return frames[i].CreateTypedCopy();
			}
			// A complete frame reference from a stream without B-frames is returned as is. With
			// B-frames, TryPadDependencies returns true on every path, so the backward walk below
			// is reached only for incomplete references.
			if (frames[i].frame.IsCompleteFrameRef())
			{
				if (!frames[i].frame.FrameWrapper.IsSourceStreamHasBFrames)
				{
					return frames[i].CreateTypedCopy();
				}
				if (TryPadDependencies(frames, i, out var padded))
				{
					return padded;
				}
			}
			// Steps back to the nearest picture with a complete frame reference, stopping at 0
			// even if none is found. For example, index 5 with the nearest complete picture at 2
			// collects entries 2 through 5.
			while (frames[i].FrameType != FrameTypes.Picture || frames[i].frame == null || !frames[i].frame.IsCompleteFrameRef())
			{
				if (i == 0)
				{
					break;
				}
				i--;
			}
			FrameRequestDataWithLink target = frames[index];
			List<RawFrameWrapper> list = new List<RawFrameWrapper>();
			// Non-picture entries and entries with no frame contribute nothing to the gathered
			// chain.
			for (int j = i; j <= index; j++)
			{
				if (frames[j].FrameType == FrameTypes.Picture && frames[j].frame != null)
				{
					list.AddRange(frames[j].frame.FrameWithDepends);
				}
			}
			if (list.Any(fr => fr.IsSourceStreamHasBFrames))
			{
				AddFrameVirtualDependenciesForStreamWithBFrameIfNeed(ref list);
			}
			FrameRef frame = new FrameRef(list.ToArray(), target.frame.SrcId);
			// The request id, type, link and end-of-archive flag come from the target entry, not
			// from the entry where the walk stopped.
			return new FrameRequestDataWithLink(target.reqId, target.FrameType, frame, target.Link, target.IsEndOfArchive);
		}
		catch (Exception exception)
		{
			LogHost.LogException(exception, $"error was occured while recovering dependencies, index: {index}, storage count: {frames.Count}");
			return null;
		}
	}

	/// <summary>
	/// Called only after Any found a B-frame entry, so the list is non-empty when frameList[0] is
	/// read. Padding prepends copies of the first entry, so [a, b] becomes [a, a, a, b].
	/// </summary>
	private static void AddFrameVirtualDependenciesForStreamWithBFrameIfNeed(ref List<RawFrameWrapper> frameList)
	{
		if (frameList.Count >= 4)
		{
			return;
		}
		int padCount = 4 - frameList.Count;
		List<RawFrameWrapper> list = new List<RawFrameWrapper>();
		for (int i = 0; i < padCount; i++)
		{
			list.Add(frameList[0]);
		}
		list.AddRange(frameList);
		frameList = list;
	}

	private static bool TryPadDependencies(IReadOnlyList<FrameRequestDataWithLink> frames, int index, out FrameRequestDataWithLink result)
	{
		// A non-dependent frame is padded to four references to itself.
		if (!(frames[index]).frame.FrameWrapper.IsDependentFrame())
		{
			FrameRequestDataWithLink source = frames[index];
			RawFrameWrapper[] array = new RawFrameWrapper[4];
			for (int i = 0; i < 4; i++)
			{
				array[i] = source.frame.FrameWrapper;
			}
			FrameRef frame = new FrameRef(array, source.frame.SrcId);
			result = new FrameRequestDataWithLink(source.reqId, source.FrameType, frame, source.Link, source.IsEndOfArchive);
			return true;
		}
		if ((frames[index]).frame.FrameWrapper.DependenciesCount >= 4)
		{
			result = frames[index].CreateTypedCopy();
			return true;
		}
		FrameRequestDataWithLink dependent = frames[index];
		// For example, one dependency d0 gives padCount 3 and the result [d0, d0, d0, d0].
		int padCount = 4 - dependent.frame.FrameWithDepends.Length;
		List<RawFrameWrapper> list = new List<RawFrameWrapper>();
		for (int j = 0; j < padCount; j++)
		{
			list.Add(frames[index].frame.FrameWithDepends[0]);
		}
		list.AddRange(frames[index].frame.FrameWithDepends);
		FrameRef paddedFrame = new FrameRef(list.ToArray(), dependent.frame.SrcId);
		result = new FrameRequestDataWithLink(dependent.reqId, dependent.FrameType, paddedFrame, dependent.Link, dependent.IsEndOfArchive);
		return true;
	}
}
