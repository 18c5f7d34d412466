/// <summary>
/// Declares a factory that returns one frame reader and one sound reader.
/// </summary>
public interface IReaderFactory
{
	IVersionInfo2 GetFrameReader();
	IAvailableNamesProvider GetSoundReader();
}
