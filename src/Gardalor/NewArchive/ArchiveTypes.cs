using System;

namespace Gardalor.NewArchive
{
    /// <summary>
    /// Flags of the archives a channel is written to, so Main | Reserved means both. None is what an
    /// older sender without the field deserializes to. The aliases are the names that different
    /// parts of the code give the same archive: the main one (New, Dvr1, Archive, ...), the
    /// alarm-driven duplicate, the reserve one and the device archive that synchronization fills.
    /// </summary>
    [Flags]
    public enum ArchiveTypes
    {
        None = 0,
        Unknown = None,

        Main = 1,
        New = Main,
        NewArchive = Main,
        Dvr1 = Main,
        Archive = Main,
        FlawAcceptingMainArchive = Main,
        MemArchive = Main,
        Image = Main,
        Cne = Main,
        Service = Main,
        RECORD = Main,

        Duplicate = 2,
        OrdinaryByAlarms = Duplicate,
        ArchiveDirectFeed2 = Duplicate,
        ReplicationArchive = Duplicate,

        Reserved = 4,
        Reserve = Reserved,
        Active = Reserved,
        FlawAcceptingBackupOff = Reserved,

        Device = 8,
        SyncDevice = Device,
        INTERNAL = Device
    }
}
