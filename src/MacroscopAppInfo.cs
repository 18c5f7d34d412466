/*
 * Supplies fixed identity values to the plugin host: a literal name, plus a title, description,
 * company and tenant registry section read from shared constants.
 */
using Gardalor;

public class MacroscopAppInfo : IPluginAppInfo
{
    public string Name
    {
        get { return "Macroscop"; }
    }

    public string Title
    {
        get { return Constants.Title; }
    }

    public string Description
    {
        get { return Constants.Description; }
    }

    public string Company
    {
        get { return AppPaths.Company; }
    }

    public string TenantRegistryName
    {
        get { return AppPaths.GlobalTenantsSetupSectionName; }
    }
}
