/*
 * Updates the server in three steps. It downloads an update archive into the temp folder in
 * chunks, unzips it into a fixed temp subfolder, and launches the updater executable found there
 * with connection and credential arguments. StartUpdate runs the steps in order. It also stores
 * the file name in a field that DownloadUpdate reads, so DownloadUpdate relies on StartUpdate
 * having set it. A failed step throws an exception and stops the later ones. An old download file
 * or extraction folder is removed before being replaced.
 */
using Gardalor;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.Util;

using log4net;

using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Authentication;
using System.Text.RegularExpressions;
using System.Threading;

public class MacroscopUpdater
{
    private readonly IClientServices _clientServices;

    private string _serverUpdateFileName;
    /// <summary>
    /// Temp subfolder shared by TryUnzipUpdate as the extraction target and by TryRunUpdate as the
    /// place it looks for the updater executable.
    /// </summary>
    private const string ExtractGardalorServerInstallerFolder = "MacroscopServerUpdate";

    public MacroscopUpdater(IClientServices clientServices)
    {
        _clientServices = clientServices;
    }

    public void StartUpdate(ServerConnection serverConnection, string serverUpdateFileName)
    {
        var url = serverConnection.ServerUrl;
        _serverUpdateFileName = serverUpdateFileName;

        // The request is always for a level-1, files-only, 64-bit server update under the given
        // file name.
        var updateType = new UpdateType
        {
            UpdateLevel = AutoUpdateLevels.Level1_OnlyFiles,
            Is64Bit = true,
            UpdateTargetType = AutoUpdateType.Server_Update,
            UpdateFileName = _serverUpdateFileName
        };

        var serverUrls = new Gardalor.ClientServer.ServerUrls(url);
        DownloadUpdate(serverUrls, serverConnection.User, updateType);

        // False comes back only when the old extraction folder could not be removed; unzip errors
        // themselves propagate as exceptions.
        if (!TryUnzipUpdate(serverUpdateFileName))
        {
            throw new GardalorException("Не распаковывается!");
        }

        TryRunUpdate(serverConnection);
    }

    private static void TryRunUpdate(ServerConnection serverConnection)
    {
        // The updater must sit at the top level of the extraction folder, named after
        // ProductNames.UpdaterName with an .exe extension.
        var targetPath = Path.Combine(Path.Combine(Path.GetTempPath(), ExtractGardalorServerInstallerFolder), String.Format("{0}.exe", ProductNames.UpdaterName));

        if (!File.Exists(targetPath))
        {
            throw new GardalorException(String.Format("В архиве не содержится программа обновления ({0}), обновление будет прервано", ProductNames.UpdaterName));
        }

        // Every string value is escaped and wrapped in quotes. The protocol is passed unquoted as
        // its integer value.
        if (!ProcessHelper.LaunchProgrammSilently(targetPath, String.Format("-serverupdate -pname \"{0}\" -clientpath \"{1}\" -server \"{2}\" -port \"{3}\" -connectionprotocol {4}  -user \"{5}\"  -usertype \"{6}\" -pass \"{7}\" ",
            ProductNames.ServerName + ".exe",
            EscapeArgument(AppEnvironment.ExecutableDirectory),
            EscapeArgument(serverConnection.Host),
            EscapeArgument(serverConnection.Port),
            (int)serverConnection.Protocol,
            EscapeArgument(serverConnection.User.UserName),
            EscapeArgument(CommandLineArgs.GetUserTypeString(serverConnection.User)),
            EscapeArgument(CommandLineArgs.GetUserPasswordString(serverConnection.User))), false, 120000))
        {
            throw new GardalorException(String.Format("Ошибка при запуске программы обновления."));
        }
    }

    /// <summary>
    /// Escapes a value for placement inside double quotes on a Windows command line. Backslashes
    /// before a quote are doubled and the quote is escaped, so a\"b becomes a\\\"b. Trailing
    /// backslashes are doubled, so C:\dir\ becomes C:\dir\\ and cannot escape the closing quote.
    /// </summary>
    private static string EscapeArgument(object value)
    {
        var text = Convert.ToString(value) ?? string.Empty;
        text = Regex.Replace(text, @"(\\*)""", @"$1$1\""");
        return Regex.Replace(text, @"(\\+)$", "$1$1");
    }

    private bool TryUnzipUpdate(string serverUpdateFileName)
    {
        var sourcePath = Path.Combine(Path.GetTempPath(), serverUpdateFileName);
        var targetPath = Path.Combine(Path.GetTempPath(), ExtractGardalorServerInstallerFolder);

        // The folder is removed first so files from an earlier update are not mixed in. The pause
        // and second existence check catch a delete that returned while the folder was still
        // present.
        if (Directory.Exists(targetPath))
        {
            try
            {
                Directory.Delete(targetPath, true);

                Thread.Sleep(1000);
            }
            catch
            {
                ErrorLogger.LogError("Не удалось заменить папку с обновлениями. Возможно она используется системой.");

                return false;
            }

            if (Directory.Exists(targetPath))
            {
                ErrorLogger.LogError("Так и не удалось заменить файл обновления. Возможно она используется системой.");

                return false;
            }
        }

        // Not wrapped in a try block, so a failure here surfaces as an exception to StartUpdate.
        _clientServices.GetExportService().UnzipUpdate(sourcePath, targetPath);

        return true;
    }

    private void DownloadUpdate(Gardalor.ClientServer.ServerUrls serverUrls, AuthInfo authInfo, UpdateType updateType)
    {
        var path = Path.Combine(Path.GetTempPath(), _serverUpdateFileName);

        // A delete that fails is logged and rethrown, so a locked file stops the update before
        // anything is downloaded.
        if (File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch
            {
                ErrorLogger.LogError("Не удалось заменить файл обновления. Возможно он используется системой.");

                throw;
            }

            if (File.Exists(path))
            {
                throw new GardalorException("Не удалось заменить файл обновления. Возможно он используется системой.");
            }
        }

        var requestData = new DownloadUpdateRequest(serverUrls, authInfo, updateType);

        long updateSize = 0;

        // The first chunk is read outside the loop because it must exist and supplies FileSize,
        // used only in the error text. Chunks are appended in arrival order until one is marked
        // IsLast. Example: chunks of 4, 4 and 2 bytes write 10 bytes. A null second chunk throws
        // reporting 4 received.
        using (var fStm = File.Create(path))
        using (var loader = new ChunkedFileLoader(requestData))
        {
            var chunk = (FileChunk)loader.GetNextObject();
            if (chunk == null)
            {
                throw new GardalorException("Неизвестная ошибка при получении обновления. Не пришел первый пакет.");
            }

            fStm.Write(chunk.Chunk, 0, chunk.Chunk.Length);
            updateSize += chunk.Chunk.Length;
            var size = chunk.FileSize;

            while (!chunk.IsLast)
            {
                chunk = (FileChunk)loader.GetNextObject();

                if (chunk != null)
                {
                    fStm.Write(chunk.Chunk, 0, chunk.Chunk.Length);
                    updateSize += chunk.Chunk.Length;
                }
                else
                {
                    throw new GardalorException(String.Format("Неизвестная ошибка при получении обновления. Не пришел очередной пакет. Принято {0} байт. Осталось {1}", updateSize, size));
                }
            }
        }
    }
}
