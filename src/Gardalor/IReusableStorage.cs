/*
 * Declares acquiring an array of a given size and releasing it for reuse.
 */
namespace Gardalor
{
	public interface IReusableStorage<T>
	{
		T[] AcquireData(int size);
		void ReleaseData(T[] array);
	}
}
