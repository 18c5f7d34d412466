namespace Gardalor.Action_
{
    /// <summary>
    /// Base of the action kinds that PluginHost lists in ActionTypes; each concrete kind carries
    /// ActionGUIPriority, which orders the list.
    /// </summary>
    public abstract class ActionTypeBase
    {
    }
}
