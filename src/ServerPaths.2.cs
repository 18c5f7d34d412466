/*
 * Holds fixed server file locations and creates the plans-images folder on demand.
 */
using System.IO;

public static class ServerPaths
{
    public static readonly string CmnConfPath = System.IO.Path.Combine(AppFileNames.ServerConfigsDirectory, CmnConfFileName);

    public const string CmnConfFileName = "Current.CmnConf";

    private static string _plansImagesDirectory = "";
    
    public static string PlansImagesFolder
    {
        get
        {
            // The cached path is reused only while the directory still exists. Otherwise it is
            // rebuilt under LocalAppDataFolder and recreated, so a deleted folder comes back on
            // the next access.
            if(!string.IsNullOrEmpty(_plansImagesDirectory) && Directory.Exists(_plansImagesDirectory)) 
                return _plansImagesDirectory;

            _plansImagesDirectory = Path.Combine(AppFileNames.LocalAppDataFolder, "PlansImages", "Server");

            if(!Directory.Exists(_plansImagesDirectory))
            {
                Directory.CreateDirectory(_plansImagesDirectory);
            }

            return _plansImagesDirectory;
        }
    }
}
