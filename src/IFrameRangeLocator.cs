/// <summary>
/// Finds the classification state around a time code within a range.
/// </summary>
public interface IFrameRangeLocator
{
	ClassificationState LocateRange(FrameTimeCode timeCode, double range);
}
