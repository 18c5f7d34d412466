/*
 * Exposes a read-only integer Capacity.
 */
namespace Gardalor
{

    public interface IHasCapacity
    {
        int Capacity { get; }
    }
}
