using System;

namespace Gardalor.Joystick
{
    /// <summary>
    /// The client's input devices settings (joystick and its hotkeys), which LocalConfig stores
    /// through a SerializeableField. No member of it is read yet.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class InputsController
    {
    }
}
