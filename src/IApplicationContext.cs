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
    System.Threading.Mutex CreateNamedMutex(string p0, out bool p1);
    System.Threading.Mutex OpenNamedMutex(string p0);
    System.Threading.EventWaitHandle CreateEventWaitHandle(string p0, bool p1);
    System.IO.MemoryMappedFiles.MemoryMappedFile CreateSharedMemory(string p0, int p1);
    System.Diagnostics.ProcessStartInfo CreateProcessStartInfo(string p0, string p1);
    void RestartApplication();
    System.Collections.Generic.IEnumerable<double[]> GetFeatureVectors();
    
}
