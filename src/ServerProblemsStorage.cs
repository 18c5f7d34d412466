/*
 * Stores a ServerProblems value as a one-shot JSON file in UTF-8, written and read through
 * TransactionalFile. Both methods do nothing when ServerGateway.IsServerCoreSet is false, and Load
 * then reports ServerProblems.NoProblem. Errors during the file work are logged, not thrown.
 */
using System;
using System.IO.IsolatedStorage;
using System.Text;
using Gardalor;
using Gardalor.Config;
using Newtonsoft.Json;

public static class ServerProblemsStorage
{
    public static void Save(ServerProblems currentMessage)
    {
        if (!ServerGateway.IsServerCoreSet)
        {
            return;
        }

        var uiFileName = AppPaths.FilenameOfServerNotification;
        try
        {
            var data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(currentMessage));
            TransactionalFile.Write(uiFileName, data);
        }
        catch (Exception exc)
        {
            ErrorLogger.LogHandledExceptionEx(exc, "");
        }
    }

    public static ServerProblems Load()
    {
        if (!ServerGateway.IsServerCoreSet)
        {
            return ServerProblems.NoProblem;
        }

        var uiFileName = AppPaths.FilenameOfServerNotification;
        try
        {
            if(TransactionalFile.Exists(uiFileName))
            {
                var json = Encoding.UTF8.GetString(TransactionalFile.Read(uiFileName));
                return JsonConvert.DeserializeObject<ServerProblems>(json);
            }
            else
            {
                return ServerProblems.NoProblem;
            }
        }
        catch (Exception exc)
        {
            ErrorLogger.LogHandledExceptionEx(exc, "");
            return ServerProblems.NoProblem;
        }
        finally
        {   
            // The file is deleted after every Load that passes the core check, whether it was
            // read, absent or unreadable, so a later Load returns NoProblem unless Save writes
            // again or this delete fails.
            try
            {
                TransactionalFile.Delete(uiFileName);
            }
            catch (Exception exc)
            {
                ErrorLogger.LogHandledExceptionEx(exc, "");
            }
        }
    }
}
