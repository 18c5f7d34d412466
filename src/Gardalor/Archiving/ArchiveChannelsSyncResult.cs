/*
 * Holds one channel's next item: the channel id, a referenced copy of the data and a nullable end
 * flag. The fields are read-only, and disposing releases the copied data once.
 */
using System;

namespace Gardalor.Archiving
{
    public class ArchiveChannelsSyncResult<T> : IDisposable where T : class, IReferencedData
    {
        private readonly int _placeIndex;
        private readonly T _data;
        private readonly bool? _isEndOfData;
        private bool _disposed;

        public ArchiveChannelsSyncResult(int placeIndex, T data, bool? isEndOfData)
        {
            this._placeIndex = placeIndex;
            // Keeps the copy made by CreateReferencedCopy rather than the argument itself, so
            // disposing this result acts on its own copy.
            this._data = data == null ? null : (T)data.CreateReferencedCopy();
            this._isEndOfData = isEndOfData;
        }

        public int PlaceIndex
        {
            get { return this._placeIndex; }
        }

        public T Data
        {
            get { return this._data; }
        }

        public bool? IsEndOfData
        {
            get { return this._isEndOfData; }
        }

        /// <summary>
        /// Calls after the first do nothing; data that does not implement IDisposable is left
        /// alone.
        /// </summary>
        public void Dispose()
        {
            if (this._disposed)
                return;
            this._disposed = true;
            (this._data as IDisposable)?.Dispose();
        }
    }
}
