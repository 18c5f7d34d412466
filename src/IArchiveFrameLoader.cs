/*
 * Archive frame access contract. The loaders start at a link with an offset, a frame count and a
 * direction, fill out-arrays of raw frames and their links, and return an int. Other members find
 * a link by time or step to the next link of given frame types, list video fragments in a time
 * range, and report the archive size.
 */
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.RealTimeFrameProviding;

public interface IArchiveFrameLoader {
	int LoadFrames(FrameLink link, int offset, int framesNum, bool forward, bool isCanSkip, double speed, bool isOnlyI, out RawFrameWrapper[] frames, out FrameLink[] linksReadArchiveDataHeader);
	FrameLink GetNextFrameLink(FrameLink link, FrameTypes frameTypes, bool forward, bool includeCurrent);
	/// <summary>
	/// Takes the previously loaded frames and links as input, and also returns a position through
	/// out pos.
	/// </summary>
	int LoadFramesWithDepends(FrameLink link, int offset, int framesNum, bool forward, RawFrameWrapper[] prevFrames, FrameLink[] prevLinks, bool isLoadOnlyI, out int pos, out RawFrameWrapper[] frames, out FrameLink[] links);
	FrameLink FindFrameLink(Guid channelId, DateTime time, bool? forward, FrameTypes frameTypes);
	List<FrameLink> GetFrameLinks(Guid channelId, DateTime time, bool forward, int count, FrameTypes frameTypes);
	int GetVideoFragments(Guid channelId, DateTime from, DateTime to, int maxCount, out VideoFragment[] fragments);
	long GetArchiveSize();
}
