namespace Gardalor.Action_
{
    /// <summary>
    /// Где выполняется действие.
    /// </summary>
    public enum ActionTarget
    {
        Server,
        Client,
        Channel,
        Active
    }
}
