// Stand-in for the outside CommonTools library (namespace CommonTools.Indexator): only what src/ uses.
namespace CommonTools.Indexator
{
    /// <summary>
    /// Mounting position of a camera as the indexator sees it; the first values match
    /// Gardalor.Analysis.CamerasPositions.
    /// </summary>
    public enum CamerasPositions
    {
        StreetHorizontal = 0,
        StreetVertical = 1,
        BigRoomHorizontal = 2,
        SmallRoomHorizontal = 3,
        RoomVertical = 4,
        MotionCamera = 5
    }
}
