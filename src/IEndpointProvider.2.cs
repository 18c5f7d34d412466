/// <summary>
/// Service exposing a single read-only Address string.
/// </summary>
public interface IEndpointProvider : Gardalor.IService
{
    string Address { get; }
}
