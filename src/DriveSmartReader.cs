/*
 * Reads a drive's SMART data by running smartctl with "--all" and the quoted drive path, keeping
 * each non-empty output line. The lines are searched by substring: the support and enabled flags
 * first, then, only when both are present, model family, model, serial, firmware and the self-test
 * verdict, each from the first matching "label: value" line. Failures yield null rather than a
 * partial object. A null-version service sits alongside.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Authentication;
using System.Text;
using log4net;

using Gardalor.MessengerBotIntegration.Responses;
using global::Gardalor;
using global::Gardalor.Util;

public class DriveSmartReader
{
    private readonly string _smartCtlPath;
    private const string GetGeneralInfoArguments = "--all {0}";

    public DriveSmartReader(string smartCtlPath)
    {
        _smartCtlPath = smartCtlPath;
    }

    static private bool IsSMARTSupport(List<string> Buf)
    {
        return CheckSmartFlag(Buf, "SMART support is: Available");
    }

    static private bool IsSMARTEnabled(List<string> Buf)
    {
        return CheckSmartFlag(Buf, "SMART support is: Enabled");
    }

    /// <summary>
    /// Returns true at the first line containing FlagString; an empty list gives false.
    /// </summary>
    static private bool CheckSmartFlag(List<string> Buf, string FlagString)
    {
        var isSmart = false;

        foreach (var Line in Buf)
        {
            if (Line.Contains(FlagString))
            {
                isSmart = true;
                break;
            }
        }
        return isSmart;
    }

    /// <summary>
    /// Takes the first line containing Request and returns the text after its first colon, trimmed,
    /// so "Serial Number:    ABC123" gives "ABC123". No match gives an empty string.
    /// </summary>
    static private string FindRawInfoRow(List<string> Buf, string Request)
    {
        var strResult = "";

        foreach (var Line in Buf)
        {
            if (Line.Contains(Request))
            {
                char[] sep = { ':' };
                strResult = Line.Split(sep, 2, StringSplitOptions.RemoveEmptyEntries)[1];
                break;
            }
        }

        if (strResult.Length > 0)
            return strResult.Trim();

        return "";
    }

    /// <summary>
    /// Strips every double quote, then repeats any trailing backslashes so they cannot escape the
    /// closing quote. The path C:\dir\ ends in one backslash, gains a second and comes back wrapped
    /// in double quotes as "C:\dir\\".
    /// </summary>
    static private string QuoteArgument(string value)
    {
        var escaped = value.Replace("\"", string.Empty);
        escaped += new string('\\', escaped.Length - escaped.TrimEnd('\\').Length);
        return "\"" + escaped + "\"";
    }

    /// <summary>
    /// Returns false only when the executable is missing or an exception is thrown. A run that
    /// timed out and was killed still returns true, possibly with an empty list. Output is split on
    /// CR LF, CR or LF, and blank lines are dropped.
    /// </summary>
    static private bool RunApplicationAndGetResult(string path, string sArguments, out List<string> strResult)
    {
        var bResult = true;
        const int execTimeOut = 30000;

        strResult = new List<string>();

        try
        {
            if (!File.Exists(path))
                return false;

            using (var Proc = new Process())
            {
                Proc.StartInfo.FileName = path;
                Proc.StartInfo.Arguments = sArguments;
                Proc.StartInfo.UseShellExecute = false;
                Proc.StartInfo.RedirectStandardOutput = true;
                Proc.StartInfo.RedirectStandardError = true;
                Proc.StartInfo.RedirectStandardInput = true;
                Proc.EnableRaisingEvents = false;
                Proc.StartInfo.StandardErrorEncoding = Encoding.UTF8;
                Proc.StartInfo.CreateNoWindow = true;

                Proc.Start();
                // Standard error is read asynchronously with no handler attached, so its lines are
                // discarded while the error pipe keeps draining.
                Proc.BeginErrorReadLine();

                // Stdout is read in the background while waiting, so a full pipe buffer cannot
                // stall the child and a silent child cannot block past the timeout.
                var outputTask = Proc.StandardOutput.ReadToEndAsync();

                // After 30 seconds the process is killed and given up to another 30 seconds to
                // exit.
                if (!Proc.WaitForExit(execTimeOut))
                {
                    Proc.Kill();
                    Proc.WaitForExit(execTimeOut);
                }

                // If the output still hasn't completed within a further 30 seconds, the list stays
                // empty.
                if (outputTask.Wait(execTimeOut))
                {
                    foreach (var text in outputTask.Result.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None))
                    {
                        if (text != string.Empty)
                        {
                            strResult.Add(text);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            LogHost.LogException(e, string.Format("Ошибка при запуске smartctl {0})", e));
            bResult = false;
        }

        return bResult;
    }

    /// <summary>
    /// Returns null when the path is null or empty, when smartctl can't be run, or when anything
    /// throws. With SMART missing or disabled, the object comes back with only the two flags set
    /// and an empty raw list.
    /// </summary>
    public DriveHardwareSmartInfo ReadDriveSmartInfo(string gdiskPath)
    {
        DriveHardwareSmartInfo driveHardwareSmartInfo;
        try
        {
            driveHardwareSmartInfo = new DriveHardwareSmartInfo();

            driveHardwareSmartInfo.RelatedHardDiskPartitionsMounPoint = gdiskPath;
            driveHardwareSmartInfo.CurrentRawSmartInfo = new List<RawSmartInfo>();
            driveHardwareSmartInfo.KeepRawSmartInfo = true;

            if (!string.IsNullOrEmpty(driveHardwareSmartInfo.RelatedHardDiskPartitionsMounPoint))
            {
                List<string> strResult;

                // For the path /dev/sda this yields the arguments --all "/dev/sda".
                var rawQuery = string.Format(GetGeneralInfoArguments, QuoteArgument(driveHardwareSmartInfo.RelatedHardDiskPartitionsMounPoint));
                if (RunApplicationAndGetResult(_smartCtlPath, rawQuery, out strResult))
                {
                    var rawSmartInfo = new RawSmartInfo();
                    rawSmartInfo.RawQueryRequest = rawQuery;
                    rawSmartInfo.RawResponse = strResult;
                    rawSmartInfo.IsErrorContain = false;

                    driveHardwareSmartInfo.IsSMARTAvaliable = IsSMARTSupport(strResult);
                    driveHardwareSmartInfo.IsSMARTEnabled = IsSMARTEnabled(strResult);

                    if (driveHardwareSmartInfo.IsSMARTAvaliable && driveHardwareSmartInfo.IsSMARTEnabled)
                    {
                        driveHardwareSmartInfo.ModelFamily = FindRawInfoRow(strResult, "Model Family:");
                        driveHardwareSmartInfo.Model = FindRawInfoRow(strResult, "Device Model:");
                        driveHardwareSmartInfo.SerialNumber = FindRawInfoRow(strResult, "Serial Number:");
                        driveHardwareSmartInfo.FirmwareVersion = FindRawInfoRow(strResult, "Firmware Version:");
                        // For the line "SMART overall-health self-assessment test result: PASSED",
                        // the text after the first colon trims to PASSED. Anything else, including
                        // no such line, counts as not passed.
                        if (FindRawInfoRow(strResult, "test result:") == "PASSED")
                            driveHardwareSmartInfo.SMARTSelfTestResultPassed = true;
                        else
                            driveHardwareSmartInfo.SMARTSelfTestResultPassed = false;
                        // The raw request and response are stored only on this path, not when
                        // SMART is unavailable or disabled.
                        driveHardwareSmartInfo.CurrentRawSmartInfo.Add(rawSmartInfo);
                    }
                }
                else
                    driveHardwareSmartInfo = null;

                if (!driveHardwareSmartInfo.KeepRawSmartInfo)
                    driveHardwareSmartInfo.CurrentRawSmartInfo = null;
            }
            else
                driveHardwareSmartInfo = null;
        }
        catch (Exception)
        {
            driveHardwareSmartInfo = null;
        }

        return driveHardwareSmartInfo;
    }
}

/// <summary>
/// Implements IVersionProvider.Version explicitly, so the null version is reachable only through
/// that interface.
/// </summary>
public class NullVersionService : IService, IVersionProvider
{
    Version IVersionProvider.Version => null;
}
