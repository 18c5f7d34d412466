namespace Gardalor.Action_
{
    /// <summary>
    /// An action that a scenario or a scheduled task runs: an InternalAction of the server or an
    /// ExternalAction of a plugin.
    /// </summary>
    public interface IAction
    {
    }
}
