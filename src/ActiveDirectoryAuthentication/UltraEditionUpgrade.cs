/*
 * Config upgrade that moves any non-Ultra configuration to the Ultra edition.
 */
namespace ActiveDirectoryAuthentication
{
    using Gardalor.Config;

    internal class UltraEditionUpgrade : IConfigUpgrade
    {
        public bool AppliesTo(CommonConfig config)
        {
            if (config == null)
            {
                throw new System.ArgumentNullException("config");
            }

            // True for every edition other than Ultra, so once Apply sets Ultra, the upgrade no
            // longer applies.
            return config.ProductEdition != ProductEditions.Ultra;
        }

        public void Apply(CommonConfig config)
        {
            if (config == null)
            {
                throw new System.ArgumentNullException("config");
            }

            var group = config.GetGroupByName(LocalizedStrings.Config.Groups.GetDefaultGroupName());
            // The default group is looked up by its localized name; if it is missing, only the
            // edition defaults and the edition change are applied.
            if (group != null)
            {
                group.CanAccessArchiveEpisodes = true;
                group.ArchiveEpisodesAccessLevel = ArchiveEpisodesAccessLevel.ReadAndWriteAndDeleteAllUsers;
            }

            // Edition defaults are applied before the edition field is switched to Ultra.
            ConfigUpgradeHelper.ApplyEditionDefaults(config);
            config.ProductEdition = ProductEditions.Ultra;
        }
    }
}
