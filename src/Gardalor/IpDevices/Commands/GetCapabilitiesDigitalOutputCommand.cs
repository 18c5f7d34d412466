using System;

namespace Gardalor.IpDevices.Commands
{
    /// <summary>
    /// Запрос спсобностей устройства - количество портов, режим импульса и тд
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class GetCapabilitiesDigitalOutputCommand : DigitalOutputsCommand
    {
    }
}
