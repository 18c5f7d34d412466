/*
 * Shares filled, reference-counted data slots among consumers. FilledData is a slot that accepts
 * one fill until it is disposed. DataReference counts the holders of one object through a shared
 * container and disposes the object when the count reaches zero. FilledDataReference ties the two
 * together, so the last holder's Dispose empties the slot. DataDistributor keeps maxConsumers + 1
 * such slots and fills the first free one for each new item.
 */
using System;
using System.Threading;

namespace Gardalor
{
	/// <summary>
	/// The lock makes the fill and the _isUsed flag change together; Dispose both disposes the
	/// contained object and reopens the slot for TryFill.
	/// </summary>
	public class FilledData<T, TInfo> : IReusable<T, TInfo>, IDisposable
			where T : class, IFillable<TInfo>, IDisposable, new()
	{
		private readonly object _locker;
		private readonly T _data;

		private bool _isUsed;

		public FilledData()
		{
			_locker = new object();
			_isUsed = false;

			// The same T instance is reused across every fill of this slot.
			_data = new T();
		}

		public bool TryFill(TInfo filledData)
		{
			lock (_locker)
			{
				// _isUsed is set once filled, so the slot is refused until it is disposed.
				if (_isUsed)
				{
					return false;
				}

				_data.Fill(filledData);
				_isUsed = true;
				return true;
			}
		}

		public T GetData()
		{
			return _data;
		}

		public void Dispose()
		{
			lock (_locker)
			{
				_data.Dispose();
				_isUsed = false;
			}
		}
	}

	public class DataReference<T> : IDataReference<T>, IDisposable
			where T : class, IDisposable
	{
		private readonly T _data;
		private readonly ReferencedDataContainer _container;

		public DataReference(T data)
		{
			_container = new ReferencedDataContainer(data);
			_data = data;
		}

		private DataReference(T data, ReferencedDataContainer container)
		{
			_container = container;
			_data = data;
		}

		/// <summary>
		/// Shared by a DataReference and all of its copies; the count starts at 1 for the creating
		/// reference.
		/// </summary>
		private class ReferencedDataContainer
		{
			private int _totalRefCount;
			private readonly T _data;

			public ReferencedDataContainer(T data)
			{
				_totalRefCount = 1;
				_data = data;
			}

			internal void AddReference()
			{
				Interlocked.Increment(ref _totalRefCount);
			}

			internal void DelReference()
			{
				// Only the decrement that reaches zero disposes, so concurrent releases still
				// dispose the data once.
				if (Interlocked.Decrement(ref _totalRefCount) == 0)
				{
					DisposeData();
				}
			}

			private void DisposeData()
			{
				lock (_data)
				{
					if (_data != null)
					{
						_data.Dispose();
					}
				}
			}
		}

		public T GetData()
		{
			return _data;
		}

		/// <summary>
		/// Each copy must be disposed on its own; the data is disposed only after the original and
		/// every copy have been disposed.
		/// </summary>
		public IDataReference<T> CreateReferencedCopy()
		{
			_container.AddReference();
			return new DataReference<T>(_data, _container);
		}

		public void Dispose()
		{
			_container.DelReference();
		}
	}

	public class FilledDataReference<T, TInfo> : IReusable<T, TInfo>, IDataReference<T>, IDisposable
			where T : class, IFillable<TInfo>, IDisposable, new()
	{
		private DataReference<FilledData<T, TInfo>> _dataReference;

		private FilledDataReference(DataReference<FilledData<T, TInfo>> dataReference)
		{
			_dataReference = dataReference;
		}

		public bool TryFill(TInfo filledData)
		{
			// A refilled slot starts a new count: the last Dispose of its previous use took the old one to zero.
			if (!_dataReference.GetData().TryFill(filledData))
				return false;
			_dataReference = new DataReference<FilledData<T, TInfo>>(_dataReference.GetData());
			return true;
		}

		public FilledDataReference()
		{
			var filledData = new FilledData<T, TInfo>();
			_dataReference = new DataReference<FilledData<T, TInfo>>(filledData);
		}

		public IDataReference<T> CreateReferencedCopy()
		{
			// The count is raised through DataReference.CreateReferencedCopy, so each copy holds
			// its own reference.
			return new FilledDataReference<T, TInfo>(
					(DataReference<FilledData<T, TInfo>>)_dataReference.CreateReferencedCopy());
		}

		public T GetData()
		{
			return _dataReference.GetData().GetData();
		}

		public void Dispose()
		{
			_dataReference.Dispose();
		}
	}

	public class DataDistributor<T, TInfo>
			where T : class, IFillable<TInfo>, IReusable<T, TInfo>, new()
	{
		private readonly int _bufferLength;
		private readonly FilledDataReference<T, TInfo>[] _filledDataBuffer;

		public DataDistributor(int maxConsumers)
		{
			// One slot more than maxConsumers: while each consumer holds one filled slot, one slot
			// is still free.
			_bufferLength = maxConsumers + 1;
			_filledDataBuffer = new FilledDataReference<T, TInfo>[_bufferLength];
			for (int i = 0; i < _bufferLength; i++)
			{
				_filledDataBuffer[i] = new FilledDataReference<T, TInfo>();
			}
		}

		public IDataReference<T> GetNewDataRef(TInfo filledData)
		{
			int i;
			for (i = 0; i < _bufferLength; i++)
			{
				if (_filledDataBuffer[i].TryFill(filledData))
				{
					break;
				}
			}

			// The returned reference is the slot object kept in the buffer. The caller's Dispose,
			// together with the Dispose of each copy, frees the slot for reuse.
			return _filledDataBuffer[i];
		}
	}
}
