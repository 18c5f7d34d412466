/*
 * Turns a ServerInfo snapshot into health verdicts and localized status text for display.
 * IsServerHealthy and HasErrors give boolean verdicts, GetStatusTitle maps the server state to a
 * heading, and BuildStatusReport and BuildArchiveErrorsReport assemble multi-line reports that
 * hand per-drive sections to private builders. All members are static and keep no state: each
 * reads only the ServerInfo it is given, so calls can come in any order. The same drive-status and
 * SMART conditions feed both the boolean checks and the report sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.NewArchive;
using Gardalor.Util;

public static class ServerStatusFormatter
{
    /// <summary>
    /// A null snapshot, or any state other than Active, is unhealthy before the error flags are
    /// examined. This null check is the only one, so HasErrors relies on it to receive a non-null
    /// info.
    /// </summary>
    public static bool IsServerHealthy(ServerInfo info)
    {
        if (info == null)
            return false;

        if (info.ServerState != ServerStates.Active)
            return false;

        if (HasErrors(info))
            return false;

        return true;
    }
    /// <summary>
    /// When the video-analyst-server license flag is set, this returns false without evaluating any
    /// of the flags below. Otherwise any single condition makes the result true.
    /// </summary>
    public static bool HasErrors(ServerInfo info)
    {
        if (info.LicenseParameters.VideoAnalystServerLicense)
            return false;

        var incorrectSomeArchiveDrives = HasIncorrectArchiveDrives(info);
        var incorrectSomeSmart = HasSmartFailures(info);
        // The nullable archive flags treat null as "no error" through ?? false, so an unreported
        // flag never counts as a failure.
        var isErrorInAllDrivesCorrupted = (info.IsErrorInAllDrivesCorrupted ?? false) == true;
        var isIsErrorInRecordingFrames = (info.IsErrorInFramesSaving ?? false) == true;
        var isErrorInDatabaseSaving = (info.IsErrorInDbSaving ?? false) == true;
        var archiveFilesCorrupted = info.ServerState == ServerStates.ArchiveFilesCorrupted;

        return isErrorInAllDrivesCorrupted || isIsErrorInRecordingFrames || isErrorInDatabaseSaving || incorrectSomeArchiveDrives || incorrectSomeSmart || archiveFilesCorrupted;
    }
    /// <summary>
    /// Undefined and ArchiveFilesCorrupted map to an empty title, and PortAlreadyUsed uses the
    /// "stopped" title. Any state not listed throws, so a new ServerStates value needs its own case
    /// here.
    /// </summary>
    public static string GetStatusTitle(ServerInfo info)
    {
        switch (info.ServerState)
        {
            case ServerStates.IncorrectConfig:
                return Localization.Strings.GardalorStatusInfo.MainWindow.ServerBlocked;
            case ServerStates.LicenceError:
                return Localization.Strings.GardalorStatusInfo.MainWindow.LicenseNotInstalled;
            case ServerStates.Active:
                return Localization.Strings.GardalorStatusInfo.MainWindow.ServerActive;
            case ServerStates.PortAlreadyUsed:
                return Localization.Strings.GardalorStatusInfo.MainWindow.ServerIsStopped;
            case ServerStates.Undefined:
            case ServerStates.ArchiveFilesCorrupted:
                return string.Empty;
            default:
                throw new ArgumentOutOfRangeException("ServerState");
        }
    }
    /// <summary>
    /// Lines are appended in a fixed order, and most end with '\n'. The port-conflict branch
    /// returns early, and the Active-only block adds configuration, archive and drive details.
    /// </summary>
    public static string BuildStatusReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();
        if (info.ServerState == ServerStates.Active)
        {
            // The replication header appears only for an active server. Its optional suffix
            // depends on IsEnableManualReplication, even though the displayed text names constant
            // replication.
            if (info.IsReplicationServer)
            {
                message.Append(Localization.Strings.GardalorStatusInfo.MainWindow.ReplicationServer);
                if (info.IsEnableManualReplication)
                    message.AppendFormat(" ({0})", Localization.Strings.GardalorStatusInfo.MainWindow.ConstantReplicationEnabled);
                message.Append(".\n");
            }
        }


        // On a port conflict, the report holds at most the replication header and this one
        // message. State description, config, version and all later lines are skipped.
        if (info.ServerProblem == ServerProblems.PortAlreadyUsed)
        {
            var actualPort = info.ServerPort;

            // The actual port fills the first placeholder and a fixed product name fills the
            // second.
            var messageText = string.Format(Localization.Strings.Common.MsgPortAlreadyUsed, actualPort, "Macroscop");
            message.AppendFormat("{0}\n", messageText);
            return message.ToString();
        }

        if (info.UnavailableConfigSynchronization)
        {
            message.AppendFormat("{0}\n", Localization.Strings.Common.MsgConfigSyncProblemDetected);
        }

        if (!string.IsNullOrEmpty(info.ServerStateDescription))
        {
            message.AppendFormat("{0}\n", info.ServerStateDescription);
        }

        if (info.ServerState == ServerStates.Active)
        {
            message.AppendFormat("{0} {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ConfigurationName, info.ConfigName);
            message.AppendFormat("{0} {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.LastTimeConfigurationApplied, info.ConfigTimeStamp.ToLocalTime());
            // Converts megabytes to gigabytes by dividing by 1024, so 2048 MB is shown as 2.
            message.AppendFormat("{0} {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ArchiveSize, info.TotalArchiveSizeInMb / 1024);
            // Bytes per second become MiB/s with two decimals, for example 5,242,880 B/s shows as
            // 5.00.
            message.AppendFormat("{0} {1:0.00}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ArchiveWriteSpeed, info.ArchiveWriteBytesPerSecond / (1024.0 * 1024.0));
            message.Append(BuildRecordingDriveTypesReport(info));
            message.Append(BuildSmartGoodReport(info));

            // Archive depth is the number of days since the latest record, measured against
            // UtcNow. DateTime.MinValue means no record exists, so the depth stays 0.0. For
            // example, a record 36 hours old shows as 1.5.
            var depth = 0.0;
            if (info.ServerLatestRecordTime != DateTime.MinValue)
                depth = (DateTime.UtcNow - info.ServerLatestRecordTime).TotalDays;

            message.AppendFormat("{0} {1:0.0}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ArchiveDepth, depth);
            message.AppendFormat("{0} {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ServerPort, info.ServerPort);
        }

        // The init time is omitted for license errors and corrupted archive files, but shown for
        // every other state, including a non-active one.
        if (info.ServerState != ServerStates.LicenceError && info.ServerState != ServerStates.ArchiveFilesCorrupted)
        {
            message.AppendFormat("{0} {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ServerInitTime, info.ServerInitTime.ToLocalTime());
        }

        // NoProblem and NoKeyOrIncorrectKey print nothing here. Every other problem value adds its
        // localized enum name.
        if (info.ServerProblem != ServerProblems.NoProblem && info.ServerProblem != ServerProblems.NoKeyOrIncorrectKey)
        {
            message.AppendFormat("{0}\n", EnumLocalizationExtensions.GetLocalizedName(info.ServerProblem));
        }

        if (!string.IsNullOrEmpty(info.ServerVersion))
        {
            var serverVersion = VersionInfoHelper.GetServerVersionLabel(info);
            // The placeholders are reordered so the edition description ({2}) appears in
            // parentheses before the version label ({1}).
            message.AppendFormat("{0} ({2}): {1}.\n", Localization.Strings.GardalorStatusInfo.MainWindow.ServerVersion, serverVersion, MacroscopEditionCapabilities.GetEditionDescription(info.MacroscopEdition));
        }

        if (!string.IsNullOrEmpty(info.IpDevicePackVersion))
        {
            message.AppendFormat("{0} {1}\n", Localization.Strings.Common.IpDevicePackVersion, info.IpDevicePackVersion);
        }

        // This text is appended last and without a trailing newline.
        if (info.ServerState == ServerStates.Active && info.IsReservedModeActivated)
        {
            message.Append(Localization.Strings.GardalorStatusInfo.MainWindow.ReservedModeActivated);
        }

        return message.ToString();
    }
    /// <summary>
    /// Collects archive problems in this order: the three nullable error flags, the server's own
    /// description, a corrupted-files notice, invalid logical drives, then failing SMART drives.
    /// </summary>
    public static string BuildArchiveErrorsReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();


        // The localized messages are trimmed of leading and trailing CR/LF so each one ends with
        // exactly the single '\n' added here. If reading or trimming a string throws, the
        // exception is logged, the remaining flags in this block are skipped, and the rest of the
        // report is still built.
        try
        {
            if ((info.IsErrorInAllDrivesCorrupted ?? false) == true)
                message.AppendFormat("{0}\n", Localization.Strings.GardalorServer.ArchiveErrorInAllDrivesCorrupted.Trim(new char[] { '\r', '\n' }));

            if ((info.IsErrorInFramesSaving ?? false) == true)
                message.AppendFormat("{0}\n", Localization.Strings.GardalorServer.ArchiveErrorInFramesSaving.Trim(new char[] { '\r', '\n' }));

            if ((info.IsErrorInDbSaving ?? false) == true)
                message.AppendFormat("{0}\n", Localization.Strings.GardalorServer.ArchiveErrorInDbSaving.Trim(new char[] { '\r', '\n' }));
        }
        catch (Exception ex)
        {
            LogHost.LogException(ex, "sdsdogfenxncn");
        }

        if (!string.IsNullOrEmpty(info.ServerArchiveProblemsDescription))
        {
            message.AppendFormat("{0}\n", info.ServerArchiveProblemsDescription);
        }

        if (info.ServerState == ServerStates.ArchiveFilesCorrupted)
        {
            message.AppendFormat("{0}\n", Localization.Strings.GardalorServerG.StatusWindow.ArchiveCorrupted);
        }

        // The drive report already ends each line with '\n', and this adds one more, so an extra
        // newline is appended even when no drive is invalid.
        message.AppendFormat("{0}\n", BuildIncorrectDrivesReport(info));
        message.Append(BuildSmartFailuresReport(info));

        return message.ToString();
    }
    /// <summary>
    /// Produces one line per logical drive whose status is not Ok. Each status maps to its own
    /// localized format, with the drive name as {0} and the drive ID as {1}. A non-Ok status
    /// outside the six listed leaves the string empty and adds no line.
    /// </summary>
    private static string BuildIncorrectDrivesReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();

        if (info.CachedLogicDrives != null && info.CachedLogicDrives.Count > 0)
        {
            foreach (var driveSettings in info.CachedLogicDrives)
            {
                if (driveSettings.DriveStatus != ArchiveDriveStatus.Ok)
                {
                    var strDriveStatus = "";
                    if (driveSettings.DriveStatus == ArchiveDriveStatus.DriveConfFilesBlockedOrCorrupted)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveConfFilesBlockedOrCorrupted;
                    else if (driveSettings.DriveStatus == ArchiveDriveStatus.DriveConfFilesNotExists)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveConfFilesNotExists;
                    else if (driveSettings.DriveStatus == ArchiveDriveStatus.DriveConfFilesNotMatch)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveConfFilesNotMatch;
                    else if (driveSettings.DriveStatus == ArchiveDriveStatus.DriveNotExists)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveNotExists;
                    else if (driveSettings.DriveStatus == ArchiveDriveStatus.DublicateDriveId)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveDublicate;
                    else if (driveSettings.DriveStatus == ArchiveDriveStatus.DublicateDriveName)
                        strDriveStatus = Localization.Strings.GardalorServer.IncorrectConfigArchiveDriveNameDublicate;

                    if (!string.IsNullOrEmpty(strDriveStatus))
                    {
                        strDriveStatus = string.Format(strDriveStatus, PathUtils.GetCorrectDriveName(driveSettings.DriveName),
                            driveSettings.DriveId);
                        message.AppendFormat("{0}\n", strDriveStatus);
                    }
                }
            }
        }

        return message.ToString();
    }
    /// <summary>
    /// Lists every drive whose SMART check reports IsDriveCorrect == false, one per line, with the
    /// mount point as {0} and the model as {1}. A null list, or one with zero capacity, yields an
    /// empty string.
    /// </summary>
    private static string BuildSmartFailuresReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();
        var hardDrivesSmart = info.HardDrivesSMART;

        if (hardDrivesSmart != null && hardDrivesSmart.Capacity > 0)
        {
            foreach (DriveHardwareSmartInfo smartInfo in hardDrivesSmart.Where(smartInfo => smartInfo.IsDriveCorrect == false))
            {
                string driveModel = smartInfo.Model;
                string mounpoint = smartInfo.RelatedHardDiskPartitionsMounPoint;

                message.AppendFormat(Localization.Strings.GardalorStatusInfo.MainWindow.SmartStatusLabelFail + Environment.NewLine, PathUtils.GetCorrectDriveName(mounpoint), driveModel);
            }
        }

        return message.ToString();
    }
    /// <summary>
    /// Summarizes drives whose SMART check passed. Exactly one good drive uses the single-disk
    /// format, and two or more use a format that takes one list of quoted names. No good drives
    /// produces no text.
    /// </summary>
    private static string BuildSmartGoodReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();
        var hardDrivesSmart = info.HardDrivesSMART;
        if (hardDrivesSmart != null && hardDrivesSmart.Capacity > 0)
        {
            var listDrivesSmartStatus = new List<Gardalor.DriveHardwareSmartInfo>();

            foreach (DriveHardwareSmartInfo smartInfo in hardDrivesSmart.Where(smartInfo => smartInfo.IsDriveCorrect == true))
            {
                listDrivesSmartStatus.Add(smartInfo);
            }

            if (listDrivesSmartStatus.Count == 1)
            {
                foreach (DriveHardwareSmartInfo smartInfo in listDrivesSmartStatus)
                {
                    string driveStatus = string.Format(Localization.Strings.GardalorStatusInfo.MainWindow.SmartStatusLabelOneDiskGood, PathUtils.GetCorrectDriveName(smartInfo.RelatedHardDiskPartitionsMounPoint));
                    message.AppendFormat("{0}\n", driveStatus);
                }
            }
            else if (listDrivesSmartStatus.Count > 1)
            {
                var goodSmartDrivesPaths = string.Empty;
                foreach (DriveHardwareSmartInfo smartInfo in listDrivesSmartStatus)
                {
                    // Each name is quoted and followed by a comma, so drives C and D build
                    // "C","D", with a trailing comma. The next check strips that final comma.
                    goodSmartDrivesPaths += "\"" + PathUtils.GetCorrectDriveName(smartInfo.RelatedHardDiskPartitionsMounPoint) + "\",";

                }
                if (goodSmartDrivesPaths[goodSmartDrivesPaths.Length - 1] == ',')
                    goodSmartDrivesPaths = goodSmartDrivesPaths.Substring(0, goodSmartDrivesPaths.Length - 1);

                message.AppendFormat(Localization.Strings.GardalorStatusInfo.MainWindow.SmartStatusLabelSomeDisksGood + Environment.NewLine, goodSmartDrivesPaths);
            }
        }

        return message.ToString();
    }
    /// <summary>
    /// Builds a comma-separated list of the archive roles the server is writing to from the
    /// ArchiveTypes flags.
    /// </summary>
    private static string BuildRecordingDriveTypesReport(ServerInfo info)
    {
        var message = new System.Text.StringBuilder();
        var archiveWritingDriveTypes = info.ArchiveWritingDriveTypes;
        if (archiveWritingDriveTypes != ArchiveTypes.None)
        {
            var types = string.Empty;
            // Every matching flag is prefixed with ", " and Substring(2) then drops the first
            // separator. For example, Main|Reserved becomes ", Main, Reserved" and then "Main,
            // Reserved". If only flags outside these three are set, types stays empty and no line
            // is written.
            if (archiveWritingDriveTypes.HasFlag(ArchiveTypes.Main))
                types += ", " + Localization.Strings.GardalorServerG.StatusWindow.MainDrives;
            if (archiveWritingDriveTypes.HasFlag(ArchiveTypes.Duplicate))
                types += ", " + Localization.Strings.GardalorServerG.StatusWindow.DuplicateDrives;
            if (archiveWritingDriveTypes.HasFlag(ArchiveTypes.Reserved))
                types += ", " + Localization.Strings.GardalorServerG.StatusWindow.ReservedDrives;
            if (types.Length > 0)
                types = types.Substring(2);

            if (types.Length > 0)
            {
                message.AppendFormat(Localization.Strings.GardalorServerG.StatusWindow.ArchiveRecordingDriveTypes, types);
                message.Append(Environment.NewLine);
            }
        }

        return message.ToString();
    }
    /// <summary>
    /// True when any cached logical drive has a non-Ok status, which is the same filter
    /// BuildIncorrectDrivesReport uses. A null list counts as no error.
    /// </summary>
    private static bool HasIncorrectArchiveDrives(ServerInfo info)
    {
        var cachedLogicDrives = info.CachedLogicDrives;
        if (cachedLogicDrives == null)
            return false;

        return cachedLogicDrives.Any(d => d.DriveStatus != ArchiveDriveStatus.Ok);
    }
    /// <summary>
    /// True when any drive reports a failed SMART check. A null list counts as no failure, and
    /// unlike the report builders this does not check Capacity.
    /// </summary>
    private static bool HasSmartFailures(ServerInfo info)
    {
        var hardDrivesSmart = info.HardDrivesSMART;
        if (hardDrivesSmart == null)
            return false;

        return hardDrivesSmart.Any(sm => sm.IsDriveCorrect == false);
    }
}
