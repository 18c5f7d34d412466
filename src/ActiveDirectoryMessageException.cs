/// <summary>
/// Active Directory exception that carries a message, optionally with an inner exception; both
/// constructors only forward to the base class.
/// </summary>
public class ActiveDirectoryMessageException : Gardalor.ActiveDirectory.Exceptions.ActiveDirectoryException {
    public ActiveDirectoryMessageException(string message, System.Exception innerException) : base(message, innerException) {
    }

    public ActiveDirectoryMessageException(string message) : base(message) {
    }
}
