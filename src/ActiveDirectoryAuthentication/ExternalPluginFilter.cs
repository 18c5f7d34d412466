/*
 * Decides whether an external plugin may be loaded in this process. The constructor keeps the
 * client and server flags from the options and the folder of the config file. IsAllowed then
 * checks, in order: every listed library exists, every dependency resolves, the OS condition
 * matches and the application-type condition matches. It rejects the plugin at the first check
 * that fails.
 */
using System;
using System.Linq;

using Gardalor.ClientServer;
using Gardalor.Core.ExternalPlugins;

namespace ActiveDirectoryAuthentication
{
    internal class ExternalPluginFilter
    {
        private readonly bool Server;

        private readonly bool Client;

        private readonly string configDirectory;

        /// <summary>
        /// Relative library paths are later resolved against the config file's folder, so the path
        /// is required; the options say whether this process is client, server or both.
        /// </summary>
        public ExternalPluginFilter(string sConfigFilePath, ExternalPluginOptions sMsgOpt)
        {
            if (sConfigFilePath == null)
            {
                throw new ArgumentNullException("iocFilePath");
            }

            this.Server = sMsgOpt.Server;
            this.Client = sMsgOpt.Client;
            this.configDirectory = System.IO.Path.GetDirectoryName(sConfigFilePath);
        }

        public bool IsAllowed(ExternalPluginInfo assembly)
        {
            if( assembly.Libs.Any(this.IsLibraryMissing) )
            {
                return false;
            }

            if( assembly.Dependencies.Any(this.IsDependencyMissing) )
            {
                return false;
            }

            if (!this.IsOsConditionMet(assembly.OsCondition))
            {
                return false;
            }

            if (!this.IsAppConditionMet(assembly.AppCondition))
            {
                return false;
            }

            return true;
        }

        private bool IsAppConditionMet(AppTypeCondition condition)
        {
            if (condition == AppTypeCondition.None)
            {
                return true;
            }

            // && binds tighter than ||, so this reads (Client and condition is Client) or (Server
            // and condition is Server); a process with both flags accepts either condition.
            return this.Client && condition == AppTypeCondition.Client || this.Server && condition == AppTypeCondition.Server;
        }

        private bool LibraryExists(string rel_path)
        {
            var path = System.IO.Path.GetFullPath(System.IO.Path.Combine(this.configDirectory, rel_path));
            if (!path.Contains("*"))
            {
                return System.IO.File.Exists(path);
            }

            var dir = System.IO.Path.GetDirectoryName(path);
            var file = System.IO.Path.GetFileName(path);

            return System.IO.Directory.Exists(dir) && System.IO.Directory.GetFiles(dir, file).Length > 0;
        }

        private bool IsDependencyInstalled(PluginDependency preeventCond)
        {
            DependencyResolver resolver = new DependencyResolver(preeventCond.ProgramName, preeventCond.Version);
            // A dependency counts as installed when the resolver returns any non-empty text; null
            // or empty means missing.
            return !string.IsNullOrEmpty(resolver.Resolve());
        }

        private bool IsOsConditionMet(OsTypeCondition condition)
        {
            if (condition == OsTypeCondition.None)
            {
                return true;
            }

            return OsVersionChecker.IsWindows(Environment.OSVersion) && condition == OsTypeCondition.Windows ||
                OsVersionChecker.IsLinux(Environment.OSVersion) && condition == OsTypeCondition.Linux;
        }

        private bool IsLibraryMissing(string lib)
        {
            return !this.LibraryExists(lib);
        }

        private bool IsDependencyMissing(PluginDependency preeventCond)
        {
            return !this.IsDependencyInstalled(preeventCond);
        }
    }
}
