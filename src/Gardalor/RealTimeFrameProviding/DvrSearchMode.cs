namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// How the archive looks for the frame to play from at a given time.
    /// </summary>
    public enum DvrSearchMode
    {
        TheClosestRegular = 0,
        ExactTime,
        Inexact,
        SearchForward,
        ReceiveAndMoveToTime,
        Frames,
        Realtime,
        PreferFramesFromExpertPlayer
    }
}
