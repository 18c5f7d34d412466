/*
 * Creates a direction-specific media reader for a source and returns the archive descriptor.
 */
using Gardalor.NewArchive;

public interface IMediaArchive {
	IMediaReader<MediaSource> CreateMediaReader(MediaSource source, bool forward);
	ArchiveDescriptor GetArchiveInfo();
}
