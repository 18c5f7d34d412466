/*
 * Supplies fixed server file paths: the common config file under the common application directory,
 * and a server plan-images directory that is created on demand.
 */
using System; 
using System.IO; 
using System.IO.IsolatedStorage; 
using System.Windows; 

using Gardalor;

public static class ServerFileLocations
{
    public const String CommonConfigFileName = "Current.CmnConf";

    public static string ServerImagesDirectory
    {
        get
        {
            // The cached path is reused only while its directory still exists; if the directory
            // was deleted, the path is rebuilt and the directory created again.
            if (!String.IsNullOrEmpty(PlanImagesDirectoryPrivate) && Directory.Exists(PlanImagesDirectoryPrivate))
            {
                return PlanImagesDirectoryPrivate;
            }

            PlanImagesDirectoryPrivate = Path.Combine(AppPaths.LocalBrirarelDirectory, "PlansImages", "Server");
            if (!Directory.Exists(PlanImagesDirectoryPrivate))
            {
                Directory.CreateDirectory(PlanImagesDirectoryPrivate);
            }

            return PlanImagesDirectoryPrivate;
        }
    }

    /// <summary>
    /// Computed once when the class is initialized; later changes to
    /// AppPaths.CommonBrirarelDirectory do not affect it.
    /// </summary>
    public static readonly string CommonConfigPath = Path.Combine(AppPaths.CommonBrirarelDirectory, CommonConfigFileName);
    private static String PlanImagesDirectoryPrivate = ""; 
}
