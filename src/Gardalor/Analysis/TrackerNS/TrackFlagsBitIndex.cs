namespace Gardalor.Analysis.TrackerNS
{
    /// <summary>
    /// Values are bit positions, not masks; for example tfbiStatic (3) is tested as flags &amp; (1
    /// &lt;&lt; 3), which is 8.
    /// </summary>
    public enum TrackFlagsBitIndex
    {
        tfbiLost = 0,
        tfbiAccepted = 1,
        tfbiDeleted = 2,
        tfbiStatic = 3,
        tfbiTrackExist = 4,
        tfbiEdgeMissed = 5,
        tfbiSmallSize = 6,
        tfbiHole = 7,
        tfbiCompound = 8,
        tfbitestFlag_BadTrack = 9,
        tfbiTerminateExist = 10, //для активных треков признак что они на прошлом шаге закончили свою жизнь (smell_gen)
        tfbiCurrentBlobWithoutTrack = 11, //info_gen для группы признак того что кто-то от туда оторвался
        tfbitestFlag = 12, //имеет данные о векторе скорости
        tfbiFalseTrack = 13,
    }
}
