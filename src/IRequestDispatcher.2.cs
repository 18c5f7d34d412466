/// <summary>
/// Maps a Request to an IRequestProcessor, where Dispatch also takes DispatchOptions and Resolve
/// does not.
/// </summary>
public interface IRequestDispatcher
{
    IRequestProcessor Dispatch<TRequest>(TRequest request, DispatchOptions options) where TRequest : Request;

    IRequestProcessor Resolve<TRequest>(TRequest request) where TRequest : Request;
}
