/// <summary>
/// Расширения для класса FrameRequestDataWithLink
/// </summary>
static class FrameExtensions
{
	/// <summary>
	/// Возвращает - достигнут конец архива или кадр отсутствует?
	/// </summary>
	public static bool IsCompleteOrNoFrame(this FrameRequestDataWithLink frameRequestData)
	{
		// A null request counts as neither end of archive nor a missing frame.
		if (frameRequestData == null)
			return false;

		// An unset IsEndOfArchive is treated as false.
		if (frameRequestData.IsEndOfArchive ?? false)
			return true;

		if (frameRequestData.frame == null)
			return true;

		return false;
	}
}
