using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// Marks an action that works on the event that started it, so it cannot run from a schedule
    /// alone (PluginHost reads it when it registers the action).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionNeedsEventArgument : Attribute
    {
    }
}
