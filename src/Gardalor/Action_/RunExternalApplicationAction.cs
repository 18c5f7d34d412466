/*
 * Defines an action that, when run for an event, starts a configured executable with its
 * arguments. Before launching, Run checks a gate: either the server's action config allows
 * launching from any directory, or the executable's full path lies in or below the scripts
 * directory. When blocked, it logs a warning and returns. Otherwise it raises a
 * RunExternalApplicationEvent, sets the working directory to the executable's folder and starts
 * the process, logging any exception instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Gardalor.Archiving;
using Gardalor.ConfigProviding;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.Action_
{
    [Serializable]
    [Guid("C56F6D2B-25D5-48A8-8BB1-3F8457A46CF8")]
    [ActionGUILocalizedName("Common.Action.RunExternalApplicationAction")]
    [ActionTargetHost(ActionTarget.Active)]
    [GardalorSerializable]
    public class RunExternalApplicationAction : InternalAction
    {
        private string appPath = string.Empty;
        private string appArguments = string.Empty;

        /// <summary>
        /// Excluded from serialization and marked for injection;
        /// IsAllowRunExternalAppFromAnyDirectory reads it on every Run.
        /// </summary>
        [NonSerialized]
        [InjectableField]
        private ISingleServerConfigReader _singleServerConfigReader;

        public string AppPath
        {
            get => appPath;
            set => appPath = value;
        }

        public string AppArguments
        {
            get => appArguments;
            set => appArguments = value;
        }

        /// <summary>
        /// An empty or null path leaves the action unconfigured.
        /// </summary>
        public override bool IsConfigurated => !string.IsNullOrEmpty(appPath);
        public override bool IsChannelIndependent => true;
        public override string Description => Path.GetFileName(appPath);

        public override void Run(CoreEvent chEvent)
        {
            if (!CheckCanRunExternalApp())
            {
                LogHost.LogWarning("Application launch is blocked. Application is not in the Scripts directory.");
                return;
            }
            
            try
            {
                // The event is raised before the launch attempt, so it is emitted even if
                // Process.Start then fails.
                RaiseGenerateEvent(new RunExternalApplicationEvent(appPath, appArguments), false);
                var startInfo = new ProcessStartInfo(appPath, appArguments);
                var workingDirectory = Path.GetDirectoryName(appPath);
                // A bare file name gives an empty directory, so the default working directory is
                // kept.
                if (!string.IsNullOrEmpty(workingDirectory))
                {
                    startInfo.WorkingDirectory = workingDirectory;
                }
                Process.Start(startInfo);
            }
            catch (Exception ex)
            {
               LogHost.LogException(ex, "Error on launch application.");
            }
        }

        public bool IsAppLocatedInAllowedDirectory()
        {
            var appDirectory = Path.GetDirectoryName(Path.GetFullPath(AppPath));
            var scriptsPath = Path.GetFullPath(MacroscopPaths.ScriptsPath);
            // The separator suffix stops a sibling folder from matching by prefix: for example,
            // C:\Scripts\a.bat passes, but C:\Scripts2\a.bat does not.
            return appDirectory != null && (appDirectory == scriptsPath || appDirectory.StartsWith(scriptsPath + Path.DirectorySeparatorChar));
        }

        private bool CheckCanRunExternalApp()
        {
            return IsAllowRunExternalAppFromAnyDirectory() || IsAppLocatedInAllowedDirectory();
        }

        private bool IsAllowRunExternalAppFromAnyDirectory()
        {
            // A missing action config denies the any-directory permission, leaving only the
            // scripts-directory check.
            if (!_singleServerConfigReader.TryGetActionConfig(out var actionConfig))
            {
                return false;
            }
            
            return actionConfig.AllowRunExternalAppFromAnyDirectory;
        }
    }
}
