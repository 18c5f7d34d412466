/*
 * Declares writes to a status indicator: a restart-timer value, shutdown, reboot, OK and
 * archive-writing-error notices, CPU and memory percentages, processor temperature, the current
 * UTC system time and a grant-all register.
 */
using System;

public interface IStatusIndicatorWriter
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
