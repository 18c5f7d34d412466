/*
 * A process-wide singleton that, every two minutes, logs a snapshot taken from whatever archive
 * source was last set. The timer starts in the private constructor and first fires 100 ms after
 * the instance is created. Until SetArchiveSource supplies a non-null factory, each tick does
 * nothing.
 */
using System;
using System.Threading;

// ReSharper disable InconsistentNaming
public class ArchiveLogService
{
    private const int LoggingIntervalMs = 120000;
    private const string LoggerName = "archive.blog";

    private Timer timer;
    private readonly IComponentLogger logger = default(IComponentLogger);
    private IProductFactory archiveSource = null;

    public static ArchiveLogService Instance => LazyInstance.Value;

    private ArchiveLogService()
    {
        logger = LogWriterRegistry.GetLogger<TrafficSnapshot>(LoggerName);
        timer = new Timer(DoLogging, null, 100, LoggingIntervalMs);

    }

    public void SetArchiveSource(IProductFactory sink)
    {
        archiveSource = sink;
    }

    private void DoLogging(object _)
    {
        if (archiveSource == null)
            return;

        try
        {
            // CreateProduct is called on every tick, and the snapshot of its result is what gets
            // logged.
            var stat = archiveSource.CreateProduct().TakeSnapshot();
            logger.LogInfo(stat);
        }
        catch (Exception exc)
        {
            // Failures are only logged at debug level, so one failing tick does not stop later
            // ticks.
            LogHost.LogDebugException(exc, "ArchLogSrvDoLogging");
        }
    }

    //------------------------------------------------------------
    private static readonly Lazy<ArchiveLogService> LazyInstance =
        new Lazy<ArchiveLogService>(() => new ArchiveLogService(), LazyThreadSafetyMode.PublicationOnly);
}
