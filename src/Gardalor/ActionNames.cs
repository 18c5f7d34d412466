/*
 * Holds string constants naming actions. Each value equals its field name except
 * ConfigStorageServer, whose value has an underscore, so comparisons must use the constants rather
 * than the field names.
 */
namespace Gardalor
{
    public static class ActionNames
    {
        public const string Reserving = "Reserving";
        public const string ArchiveActions = "ArchiveActions";
        public const string ApplyConfigs = "ApplyConfigs";
        public const string ArchiveServerSelects = "ArchiveServerSelects";
        public const string AutoUpdate = "AutoUpdate";
        public const string LicenseInstall = "LicenseInstall";
        public const string ServerUpdate = "ServerUpdate";
        public const string ConfigStorageServer = "ConfigStorage_Server";
    }
}
