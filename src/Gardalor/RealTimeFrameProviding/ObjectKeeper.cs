namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Keeps the last object (a frame) under its owner's lock. It holds its own referenced copy, so
    /// the caller may dispose what it handed in; GetObjectCopy gives each reader a copy of its own to
    /// dispose, or null when nothing is kept.
    /// </summary>
    public class ObjectKeeper<T> where T : class, IReferencedData
    {
        private readonly object _lock;
        private T _object;

        public ObjectKeeper(object lockObject)
        {
            _lock = lockObject ?? new object();
        }

        public void SetObject(T value)
        {
            var copy = value == null ? null : (T)value.CreateReferencedCopy();
            T old;
            lock (_lock)
            {
                old = _object;
                _object = copy;
            }
            old?.Dispose();
        }

        public T GetObjectCopy()
        {
            lock (_lock)
            {
                return _object == null ? null : (T)_object.CreateReferencedCopy();
            }
        }

        public void ClearObject()
        {
            T old;
            lock (_lock)
            {
                old = _object;
                _object = null;
            }
            old?.Dispose();
        }
    }
}
