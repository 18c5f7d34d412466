/*
 * Request-processor contract whose validation returns an Exception object rather than a bool.
 * Parameters, an IAntiFlooder and a settable logger are supplied through setters.
 */
using Gardalor;

public interface IRequestProcessor : System.IDisposable
{
    string Description { get; }

    IMcLogger Logger { get; set; }

    void ProcessRequest(IServerIdentity request);

    System.Exception ValidateRequest(IServerIdentity request);

    void SetParameters(EntityContext parameters);

    void SetAntiFlooder(IAntiFlooder antiFlooder);
}
