using System;
using Gardalor;
using Gardalor.Config;

/// <summary>
/// Обновляет текущую конфигурацию в соответствии с редакцией Enterprise.
/// </summary>
public class EnterpriseEditionUpdater : IConfigUpdater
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
            throw new ArgumentNullException(nameof(config));
        }
        // A config that is already Enterprise needs no update; a null config throws instead of
        // returning false.
        return config.ProductEdition != ProductEditions.Enterprise;
    }

    /// <summary>
    /// Обновляет текущую конфигурацию в соответствии с редакцией Enterprise.
    /// </summary>
    /// <param name="config">Конфигурация.</param>
    public void Update(CommonConfig config)
    {
        // Unlike the Lite updater, this method checks for null itself, so it is not relying on
        // NeedToUpdate having run first.
        if (config == null)
        {
            throw new ArgumentNullException(nameof(config));
        }

        // The edition is set only after the upgrade, so an exception in the upgrade leaves the old
        // edition.
        ConfigUpgrader.UpgradeToVersionWithJuniorAdmins(config);
        config.ProductEdition = ProductEditions.Enterprise;
    }
}
