using System.IO;
using Gardalor;

public static class ServerProblemsStore
{
    /// <summary>
    /// Записывает проблемы сервера на диск
    /// </summary>
    /// <param name="problems">Проблемы</param>
    /// <param name="saveToDisk">Сохранить на диск</param>
    public static void Inject(ServerProblems problems, bool saveToDisk = false)
    {
        // Writes only when the server setting enables saving or the caller forces it with
        // saveToDisk; otherwise nothing is touched on disk.
        if (!VideoServerFacade.IsProviderAvailable && !saveToDisk)
            return;

        // Any serialization or write failure is logged and swallowed, so callers never see an
        // exception from here.
        try
        {
            using (var memoryStream = new MemoryStream())
            {
                BinarySerializer.Serialize(memoryStream, problems);

                TransactionalFile.Write(MacroscopPaths.ServerProblemFilePath, memoryStream.ToArray());
            }
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "DBB26693-629F-4433-827C-F26DC1917706");
        }
    }

    /// <summary>
    /// Запись в файл проблем сервера
    /// </summary>
    /// <param name="problems">Проблемы сервера</param>
    public static void SaveToDisk(ServerProblems problems)
    {
        // Passes true, so this writes even where Inject's condition alone would not.
        Inject(problems, true);
    }

    /// <summary>
    /// Получает из файла на диске ранее записанные проблемы
    /// </summary>
    /// <returns>Проблемы</returns>
    public static ServerProblems FromDisk()
    {
        string serverProblems = MacroscopPaths.ServerProblemFilePath;
        try
        {
            // A missing file means nothing was recorded and yields NoProblem rather than null.
            if (TransactionalFile.Exists(serverProblems))
            {
                using (var memoryStream = new MemoryStream(TransactionalFile.Read(serverProblems)))
                {
                    return BinarySerializer.Deserialize<ServerProblems>(memoryStream);
                }
            }
            return ServerProblems.NoProblem;
        }
        catch (System.Exception ex)
        {
            // A corrupt or unreadable file is treated the same as a missing one: NoProblem.
            LogHost.LogException(ex, "");
            return ServerProblems.NoProblem;
        }
    }

    public static void Delete()
    {
        string serverProblems = MacroscopPaths.ServerProblemFilePath;
        try
        {
            TransactionalFile.Delete(serverProblems);
        }
        catch (System.Exception ex)
        {
            LogHost.LogException(ex, "");
        }
    }
}
