using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Запрос состояния всех цифровых выходов
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetOutputsStatesCommand : DigitalOutputsCommand
    {
    }
}
