/*
 * Server-wide problem flags plus nested archive error details. ArchiveErrors stays null until set.
 */
using System;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class ServerProblemsInfo
    {
        public bool LicenseProblem { get; set; }
        public bool NoConfigSynchronization { get; set; }
        public bool SubSystemsOverload { get; set; }
        public bool ReservedModeActivated { get; set; }
        public ArchiveErrors ArchiveErrors { get; set; }
    }
}
