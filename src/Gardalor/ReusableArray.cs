using System.Threading;

namespace Gardalor
{
	/// <summary>
	/// Length items of Data from Offset, counted by consumers. The creator is the first consumer;
	/// when the last one leaves (DelConsumers brings the count to 0) an array taken from a storage
	/// goes back to it.
	/// </summary>
	public class ReusableArray<T>
	{
		private readonly IReusableStorage<T> _storage;
		private int _consumers = 1;

		public ReusableArray(T[] data) : this(data, 0, data.Length)
		{
		}

		public ReusableArray(T[] data, int offset, int length)
		{
			Data = data;
			Offset = offset;
			Length = length;
		}

		/// <summary>
		/// Takes an array of at least size items from the storage.
		/// </summary>
		public ReusableArray(IReusableStorage<T> storage, int size) : this(storage.AcquireData(size), 0, size)
		{
			_storage = storage;
		}

		public T[] Data { get; }

		public int Offset { get; }

		public int Length { get; }

		/// <summary>The element at index, counted from Offset.</summary>
		public T this[int index] => Data[Offset + index];

		public void AddConsumers(int cnt)
		{
			Interlocked.Add(ref _consumers, cnt);
		}

		public void DelConsumers(int cnt)
		{
			if (Interlocked.Add(ref _consumers, -cnt) == 0 && _storage != null)
				_storage.ReleaseData(Data);
		}
	}
}
