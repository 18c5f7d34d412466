using System;

/// <summary>
/// Класс описывает период интервала архива, с указанием видеоканала и устройства записи
/// </summary>
public class ArchiveInterval
{
    /// <summary>
    /// Id видеоканала
    /// </summary>
    public Guid ChannelId { get; private set; }

    /// <summary>
    /// Время начала интервала архива
    /// </summary>
    public DateTime StartTimeUtc { get; set; }

    /// <summary>
    /// Время окончания интервала архива
    /// </summary>
    public DateTime EndTimeUtc { get; set; }

    /// <summary>
    /// Идентификатор устройства записи
    /// </summary>
    public Guid ArchiveDeviceIdentity { get; private set; }

    /// <summary>
    /// No check is made that the end time comes after the start time; ArchiveIntervalCollection
    /// enforces that rule.
    /// </summary>
    public ArchiveInterval(Guid channelId, DateTime startTimeUtc, DateTime endTimeUtc, Guid archiveDeviceIdentity)
    {
        ChannelId = channelId;
        StartTimeUtc = startTimeUtc;
        EndTimeUtc = endTimeUtc;
        ArchiveDeviceIdentity = archiveDeviceIdentity;
    }
}
