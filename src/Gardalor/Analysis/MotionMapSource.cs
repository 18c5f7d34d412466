namespace Gardalor.Analysis
{
    /// <summary>
    /// Where a motion map comes from. A map nobody marks (0) comes from the motion detector; Custom
    /// is a map given from outside it.
    /// </summary>
    public enum MotionMapSource
    {
        Custom = 1
    }
}
