/*
 * Access levels for archive episodes. Each level carries a dotted Description key, which code
 * reading DescriptionAttribute gets instead of the member name.
 */
using System.ComponentModel;

namespace Gardalor.Config
{
    public enum ArchiveEpisodesAccessLevel
    {
        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadOnlySelf")]
        ReadOnlySelf = 0x0,

        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadAllUsers")]
        ReadAllUsers = 0x1,

        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadAndWriteOnlySelf")]
        ReadAndWriteOnlySelf = 0x2,

        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadAndWriteAllUsers")]
        ReadAndWriteAllUsers = 0x3,

        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadAndWriteAndDeleteOnlySelf")]
        ReadAndWriteAndDeleteOnlySelf = 0x4,

        [Description("Configurator.PermissionsEditor.ArchiveEpisodes.ReadAndWriteAndDeleteAllUsers")]
        ReadAndWriteAndDeleteAllUsers = 0x5
    }
}
