/// <summary>
/// Reports the width, height and codec name of a media item.
/// </summary>
public interface IMediaInfo
{
	int GetWidth();

	int GetHeight();

	string GetCodec();
}
