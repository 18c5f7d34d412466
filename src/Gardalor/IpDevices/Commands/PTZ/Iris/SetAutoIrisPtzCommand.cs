namespace Gardalor.IpDevices.Commands.PTZ.Iris
{
    /// <summary>
    /// Команда включения автоматической диафрагмы камеры.
    /// </summary>
    [System.Serializable]
    public class SetAutoIrisPtzCommand : PtzCommand
    {
    }
}
