using System;

public interface IServerWatchDog
{
    void WriteToRestartTimer(int value);
    void WriteAboutShutdown();
    void WriteAboutReboot();
    void WriteAboutOk();
    void WriteAboutArchiveWritingError();
    /// <summary>
    /// Usage values are percentages, so 0 to 100 is the expected range.
    /// </summary>
    void WriteProcessorUsage(int cpuUsageInPercents);
    void WriteMemoryUsage(int memoryUsageInPercents);
    void WriteProcessorTemperature(int processorTemperature);
    /// <summary>
    /// Takes time in UTC, as the parameter name states; pass DateTime.UtcNow rather than local
    /// time.
    /// </summary>
    void WriteCurrentSystemTime(DateTime currentTimeUtc);
    void WriteToGrantAllRegister();
}
