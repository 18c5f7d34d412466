using Gardalor;

public interface IHasLogger : IService
{
    IMcLogger Logger { get; }
}
