/*
 * Contract that applies a viewer command chunk and tries to set a channel on a numbered cell.
 */
using System;

public interface IViewerCommands
{
	void ApplyViewerCommand(FrameChunk chunk);
	bool TrySetViewerChannel(Guid channelId, int cellNumber);
}
