/*
 * Output contract for a status page, where each method writes one item: a restart timer value,
 * shutdown, reboot or ok notices, an archive writing error, CPU and memory usage as whole-number
 * percentages, processor temperature, the current UTC time, or a grant-all register entry.
 */
using System;

public interface IAboutPageWriter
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
