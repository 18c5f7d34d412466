/*
 * Output contract for a status display. It covers a restart countdown, shutdown, reboot, OK and
 * archive-writing-error notices, CPU and memory usage in percent, processor temperature, the
 * current time, and a grant-all register write.
 */
using System;

public interface IDisplayWriter
{
    void WriteToRestartTimer(int value);

    void WriteAboutShutdown();

    void WriteAboutReboot();

    void WriteAboutOk();

    void WriteAboutArchiveWritingError();

    void WriteProcessorUsage(int cpuUsageInPercents);

    void WriteMemoryUsage(int memoryUsageInPercents);

    void WriteProcessorTemperature(int processorTemperature);

    void WriteCurrentSystemTime(DateTime currentTimeUtc);

    void WriteToGrantAllRegister();
}
