/// <summary>
/// Moves a config to the Ultra edition. NeedToUpdate is true for every other edition. Update
/// applies the junior-admin upgrade before setting the edition. A null config throws
/// ArgumentNullException.
/// </summary>
class UltraEditionUpdate : IConfigUpdater
{
    public bool NeedToUpdate(Gardalor.Config.CommonConfig config)
    {
        if (config == null) { throw new System.ArgumentNullException("config"); }

        return !(config.ProductEdition == Gardalor.Config.ProductEditions.Ultra);
    }

    public void Update(Gardalor.Config.CommonConfig config)
    {
        if (config == null) { throw new System.ArgumentNullException("config"); }

        ConfigUpgrader.UpgradeToVersionWithJuniorAdmins(config);

        config.ProductEdition = Gardalor.Config.ProductEditions.Ultra;
    }
}
