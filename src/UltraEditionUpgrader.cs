/*
 * Moves a config to the Ultra edition in three steps: full archive-episode rights for the admins
 * group, the junior-admin upgrade, then the edition mark.
 */
using System;
using Gardalor.Config;

internal class UltraEditionUpgrader : IConfigUpdater
{
    public bool NeedToUpdate(Gardalor.Config.CommonConfig config)
    {
        if (config == null)
        {
            throw new ArgumentNullException(nameof(config));
        }

        // True for every edition except Ultra, so a config that Update has finished reports false.
        return config.ProductEdition != Gardalor.Config.ProductEditions.Ultra;
    }

    public void Update(CommonConfig config)
    {
        if (config == null)
        {
            throw new ArgumentNullException(nameof(config));
        }

        var adminGroup = config.GetGroupByName(Localization.Strings.Configurator.PermissionsEditor.AdminsGroupName);

        if (adminGroup != null)
        {
            adminGroup.CanAccessArchiveEpisodes = true;

            adminGroup.ArchiveEpisodesAccessLevel = ArchiveEpisodesAccessLevel.ReadAndWriteAndDeleteAllUsers;
        }

        ConfigUpgrader.UpgradeToVersionWithJuniorAdmins(config);

        // The edition is set last, so if an earlier step throws, the config keeps its old edition
        // and still needs updating.
        config.ProductEdition = ProductEditions.Ultra;
    }
}
