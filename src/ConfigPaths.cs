/*
 * Holds the config file path and a plan-images folder under local app data, which is resolved
 * lazily and created on demand.
 */
using System.IO;

public static class ConfigPaths
{
    public const string ConfigFileName = "Current.CmnConf";

    private static string s_linkPlansFolder = "";

    public static string PlansImagesPath
    {
        get
        {
            // The cached folder is reused only while it still exists; otherwise the path is
            // rebuilt and the directory recreated.
            if (!string.IsNullOrEmpty(s_linkPlansFolder) && Directory.Exists(s_linkPlansFolder))
            {
                return s_linkPlansFolder;
            }

            s_linkPlansFolder = Path.Combine(FileNames.LocalAppDataDirectory, "PlansImages", "Server");
            if (!Directory.Exists(s_linkPlansFolder))
            {
                Directory.CreateDirectory(s_linkPlansFolder);
            }

            return s_linkPlansFolder;
        }
    }

    public static readonly string ConfigFilePath = Path.Combine(FileNames.ConfigDirectory, ConfigFileName);
}
