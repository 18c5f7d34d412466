using Gardalor;
using Gardalor.Config;

/// <summary>
/// Обновляет текущую конфигурацию в соответствии с редакцией Lite.
/// </summary>
internal class LiteEditionUpdater : IConfigUpdater
{
    /// <summary>
    /// Определяет, нужно ли обновление вызывать.
    /// </summary>
    /// <param name="config">Конфигурация.</param>
    /// <returns></returns>
    public bool NeedToUpdate(CommonConfig config)
    {
        if (config == null)
        {
            throw new System.ArgumentNullException(nameof(config));
        }
        // Only a config whose edition is not already Lite needs the update, so running it twice is
        // avoided.
        return config.ProductEdition != ProductEditions.Lite;
    }

    /// <summary>
    /// Обновляет текущую конфигурацию в соответствии с редакцией Lite.
    /// </summary>
    /// <param name="config">Конфигурация.</param>
    public void Update(CommonConfig config)
    {
        // Lite has no archive service, so it is switched off first, before the user groups lose
        // episode access.
        config.ArchiveServiceSettings.IsArchiveServiceEnabled = false;
        foreach (var userGroup in config.UserGroups)
        {
            // Every group loses archive episode access, including groups that had it granted by
            // hand.
            userGroup.CanAccessArchiveEpisodes = false;
        }

        // The edition is set only after the junior admin removal, so a failure there leaves the
        // old edition in place.
        ConfigUpgrader.UpgradeToVersionWithoutJuniorAdmins(config);
        config.ProductEdition = ProductEditions.Lite;
    }
}
