/// <summary>
/// Opens Windows event logs and checks that a log or a source exists.
/// </summary>
internal interface IEventLogsFactory
{
    IEventLogs Authenticate(string logName, string logMachineName);

    bool IsValidPair(string logName, string computerName);

    bool IsKnownUser(string source);
}
