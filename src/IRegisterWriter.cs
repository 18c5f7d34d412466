/*
 * Writes status values to registers: restart timer, shutdown, reboot, OK and archive-write-error
 * markers, CPU and memory use in percent, processor temperature, system time and grant-all.
 */
using System;

public interface IRegisterWriter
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
    /// The value passed in is expected in UTC, as the parameter name states.
    /// </summary>
    void WriteCurrentSystemTime(DateTime currentTimeUtc);

    void WriteToGrantAllRegister();
}
