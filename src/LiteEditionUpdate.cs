/// <summary>
/// Moves a config to the Lite edition. It is needed for any non-Lite edition. Update first applies
/// the no-junior-admin upgrade and then marks the edition as Lite.
/// </summary>
class LiteEditionUpdate : IConfigUpdater
{
    public bool NeedToUpdate(Gardalor.Config.CommonConfig config)
    {
        if (config == null) { throw new System.ArgumentNullException("config"); }

        return (config.ProductEdition != Gardalor.Config.ProductEditions.Lite);
    }

    public void Update(Gardalor.Config.CommonConfig config)
    {
        ConfigUpgrader.UpgradeToVersionWithoutJuniorAdmins(config);
        
        config.ProductEdition = Gardalor.Config.ProductEditions.Lite;
    }
}
