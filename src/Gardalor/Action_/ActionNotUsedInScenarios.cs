using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// Marks an action that is not offered in scenarios (PluginHost reads it when it registers the action).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionNotUsedInScenarios : Attribute
    {
    }
}
