/*
 * Writes status to a watchdog: restart timer value; shutdown, reboot, OK and archive-error
 * notices; CPU, memory and temperature readings; system time; and a grant-all register.
 */
using System;

public interface IWatchdogWriter
{
    void WriteToRestartTimer(int value);
    void WriteAboutShutdown();
    void WriteAboutReboot();
    void WriteAboutOk();
    void WriteAboutArchiveWritingError();
    void WriteProcessorUsage(int cpuUsageInPercents);
    void WriteMemoryUsage(int memoryUsageInPercents);
    void WriteProcessorTemperature(int processorTemperature);
    /// <summary>
    /// The parameter name marks the time as UTC, so pass DateTime.UtcNow-style values, not local
    /// time.
    /// </summary>
    void WriteCurrentSystemTime(DateTime currentTimeUtc);
    void WriteToGrantAllRegister();
}
