/*
 * Channel status with display text plus connection, recording, pause, readiness and support flags,
 * where only IsActive is settable.
 */
using log4net;

internal interface IChannelStatus
{
    string StatusText { get; }

    bool IsActive { get; set; }

    bool IsConnected { get; }

    bool IsRecording { get; }

    bool IsPaused { get; }

    bool IsReady { get; }

    bool IsSupported { get; }
}
