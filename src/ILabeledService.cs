/*
 * Service contract that adds a read-only Label string to IService.
 */
using Gardalor;

public interface ILabeledService : IService
{
    string Label { get; }
}
