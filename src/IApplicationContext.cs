using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IApplicationContext
{
    string GetInstallPath();
    string DataFolder { get; }
    string LogFolder { get; }
    string TempFolder { get; }
    string ConfigFolder { get; }
    string ProductName { get; }
    string InstanceName { get; }
    bool IsFeatureEnabled(int p0);
    string GetMachineId();
    /// <summary>
    /// The out bool reports separately whether the named mutex was created by this call or already
    /// existed. The returned Mutex is IDisposable either way.
    /// </summary>
    System.Threading.Mutex CreateNamedMutex(string name, out bool createdNew);
    System.Threading.Mutex OpenNamedMutex(string name);
    System.Threading.EventWaitHandle CreateEventWaitHandle(string name, bool initialState);
    System.IO.MemoryMappedFiles.MemoryMappedFile CreateSharedMemory(string name, int capacity);
    System.Diagnostics.ProcessStartInfo CreateProcessStartInfo(string fileName, string arguments);
    void RestartApplication();
    System.Collections.Generic.IEnumerable<double[]> GetFeatureVectors();
    
}
