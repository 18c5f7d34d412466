using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// An internal action that a system event runs (SystemActionsSettings keeps at most one of each type per event).
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public abstract class SystemInternalAction : InternalAction
    {
    }
}
