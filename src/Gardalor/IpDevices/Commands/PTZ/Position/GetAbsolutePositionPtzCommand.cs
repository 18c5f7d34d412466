namespace Gardalor.IpDevices.Commands.PTZ.Position
{
    /// <summary>
    /// Команда запроса абсолютного положения камеры.
    /// </summary>
    [System.Serializable]
    public class GetAbsolutePositionPtzCommand : PtzCommand
    {
    }
}
