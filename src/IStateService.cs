public interface IStateService : Gardalor.IService {
    void Initialize();
    void Shutdown();
    /// <summary>
    /// Follows the Try pattern. When this returns false, ignore processor.
    /// </summary>
    System.Boolean TryGetSession(System.Guid sessionId, out IAnalystCommandProcessor processor);
}
