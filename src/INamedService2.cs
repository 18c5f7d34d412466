using Gardalor;

public interface INamedService2 : IService
{
    string ServiceName { get; }
}
