using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Класс для получения ресурсов, необходимых для поиска объектов, на сервере, к которому относится данный ресурс.
/// </summary>
public interface IRealTimeChannelProvider : IService {
    /// <summary>
    /// Lookup needs the caller's AuthInfo as well as the channel id.
    /// </summary>
    RealTimeCameraChannel GetRtChannel(Guid channelId, AuthInfo authInfo);
}
