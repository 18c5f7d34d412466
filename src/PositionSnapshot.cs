using System;
using Gardalor.Gis;

/// <summary>
/// Модель состояния контроллера в виде объекта, (для экспорта и импорта конфигурации без необходимости в каком-либо сохранении)
/// </summary>
public sealed class PositionSnapshot
{
    private readonly Guid _channelId;

    private readonly WorldPoint _location;

    /// <summary>
    /// ChannelId контроллера
    /// </summary>
    public Guid ChannelId
    {
        get
        {
            return this._channelId;
        }
    }

    public WorldPoint Location
    {
        get
        {
            return this._location;
        }
    }

    private readonly Double _zoomLevel;
    public Double ZoomLevel
    {
        get
        {
            return this._zoomLevel;
        }
    }

    public PositionSnapshot(Guid channelId, WorldPoint location, Double zoomLevel)
    {
        this._channelId = channelId;
        this._location = location;
        this._zoomLevel = zoomLevel;
    }
}
