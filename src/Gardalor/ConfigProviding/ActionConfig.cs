using System;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Server-side settings of actions, kept in the action config file beside the server config: whether the
    /// external-application action may start programs from any folder, not only from the allowed ones.
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public class ActionConfig
    {
        public bool AllowRunExternalAppFromAnyDirectory { get; set; }
    }
}
