namespace Gardalor
{
    using Gardalor.AnalyzingProviding.GrpcGateway;
    using Gardalor.IPCTypeConverters;

    /// <summary>
    /// Exposes a fixed integer capacity for components that hold a bounded number of items.
    /// </summary>
    public interface IHasCapacity
    {
        int Capacity { get; }
    }
}
