/// <summary>
/// Moves a config to the Enterprise edition. NeedToUpdate is true for any other edition. Update
/// upgrades the config to the junior-admin layout and then sets the edition. A null config throws
/// ArgumentNullException.
/// </summary>
public class EnterpriseEditionUpdate : IConfigUpdater
{
    public bool NeedToUpdate(Gardalor.Config.CommonConfig config)
    {
        if (config == null) { throw new System.ArgumentNullException("config"); }

        return !(config.ProductEdition == Gardalor.Config.ProductEditions.Enterprise);
    }

    public void Update(Gardalor.Config.CommonConfig config)
    {
        if (config == null) { throw new System.ArgumentNullException("config"); }

        ConfigUpgrader.UpgradeToVersionWithJuniorAdmins(config);
        
        config.ProductEdition = Gardalor.Config.ProductEditions.Enterprise;
    }
}
