/*
 * Serializable configuration problem kinds marked as flags, with implicit values 0 and 1.
 */
namespace Gardalor {
    using System;

    [Serializable]
    [GardalorSerializable]
    [Flags]
    public enum IncorrectConfigProblem {
        RebootBlock,
        ArchiveLogicDriveProblem
    }
}
