/*
 * Serializable archive fragment kinds, from Normal 0 (the default) up to ArchiveEpisode 4.
 */
using System;

namespace Gardalor.NewArchive
{
    [Serializable]
    [GardalorSerializable]
    public enum FragmentTypes
    {
        Normal          = 0,
        Thinning        = 1,
        ExtraThinning   = 2,
        MotionDetection   = 3,
        ArchiveEpisode  = 4
    } 
}
