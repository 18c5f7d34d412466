/// <summary>
/// Contract mapping a motion object index and a double range to a ClassificationState.
/// </summary>
public interface IFrameRangeLocator
{
	ClassificationState LocateRange(Gardalor.Analysis.MotionObjectIndex timeCode, double range);
}
