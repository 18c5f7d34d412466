using System;

namespace Gardalor.Joystick
{
    /// <summary>
    /// The joystick settings that older LocalConfig files hold (an obsolete optional field of
    /// LocalConfig); kept so that such files still deserialize. Nothing reads it.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class JoystickConfigEx
    {
    }
}
