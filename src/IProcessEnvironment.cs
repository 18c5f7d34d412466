/// <summary>
/// Abstracts the host process behind one contract: application paths, process and user queries,
/// named mutexes, events and shared memory, start-info building, restart and sample-buffer reading.
/// Named kernel objects let separate processes coordinate through an agreed name.
/// </summary>
public interface IProcessEnvironment {
    string GetProcessDescription();
    string ApplicationName { get; }
    string ExecutablePath { get; }
    string DataDirectory { get; }
    string LogDirectory { get; }
    string TempDirectory { get; }
    string ConfigFilePath { get; }
    bool IsProcessRunning(int processId);
    string GetCurrentUserName();
    System.Threading.Mutex CreateNamedMutex(string name, out bool createdNew);
    System.Threading.Mutex OpenNamedMutex(string name);
    System.Threading.EventWaitHandle CreateNamedEvent(string name, bool initialState);
    System.IO.MemoryMappedFiles.MemoryMappedFile CreateSharedMemory(string name, System.Int32 capacity);
    System.Diagnostics.ProcessStartInfo BuildStartInfo(string fileName, string arguments);
    void Restart();
    System.Collections.Generic.IEnumerable<System.Double[]> ReadSampleBuffers();
}
