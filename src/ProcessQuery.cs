/// <summary>Ключ для поиска процессов</summary>
public struct ProcessQuery
{
    /// <summary>
    /// Process search key holding a module name and an owner name, set only by the constructors;
    /// the one-argument constructor uses AppEnvironment.ExecutableDirectory as the owner.
    /// </summary>
    private string _processName;
    private string _userName;

    /// <summary>Имя исполняемого модуля</summary>
    public string ProcessName
    {
        get { return _processName; }
        private set { _processName = value; }
    }

    /// <summary> Владелец процесса</summary>
    public string UserName
    {
        get { return _userName; }
        private set { _userName = value; }
    }

    public ProcessQuery(string processPath)
        : this(processPath, AppEnvironment.ExecutableDirectory)
    {
    }

    public ProcessQuery(string processPath, string processUser)
    {
        // A struct constructor must assign every field before calling property setters, hence the
        // null assignments first.
        _processName = null;
        _userName = null;
        ProcessName = processPath;
        UserName = processUser;
    }
}
