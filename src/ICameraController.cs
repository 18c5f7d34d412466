using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Commands go in through Execute, and camera events come back through NewEvent.
/// </summary>
public interface ICameraController : IDisposable
{
    /// <summary>
    /// Стартует отдельный поток команд. Вызывается клиентом.
    /// </summary>
    /// <param name="command">Команда.</param>
    void Execute(CameraCommand command);

    /// <summary>
    /// Событие нового события.
    /// </summary>
    event EventHandler<EventArg<RawEvent>> NewEvent;
}
