using System;
using System.Text;

namespace Gardalor.ConfigProviding
{
    /// <summary>
    /// Keeps one value in a file: reads and writes it through AtomicFile (which guards each write and recovers an
    /// interrupted one), as serialized bytes or, for text values, as UTF-8. With the cache allowed, the last value
    /// read or written is kept in memory and the file is read only once.
    /// </summary>
    public class CycledFileKeeper<T>
    {
        private readonly string _filePath;
        private readonly IMcLogger _logger;
        private readonly bool _allowCache;
        private readonly bool _isText;
        private readonly object _sync = new object();
        private bool _hasCached;
        private T _cached;

        public CycledFileKeeper(string filePath, IMcLogger logger, bool allowCache, bool isText)
        {
            _filePath = filePath;
            _logger = logger;
            _allowCache = allowCache;
            _isText = isText;
        }

        public bool TryGetData(out T data)
        {
            lock (_sync)
            {
                if (_allowCache && _hasCached)
                {
                    data = _cached;
                    return true;
                }

                data = default(T);
                try
                {
                    byte[] bytes = AtomicFile.ReadFile(_filePath);
                    if (bytes == null || bytes.Length == 0)
                        return false;

                    data = _isText
                        ? (T)(object)Encoding.UTF8.GetString(bytes)
                        : BinarySerializer.Deserialize<T>(bytes);
                }
                catch (Exception ex)
                {
                    _logger?.LogException(ex, "Could not read " + _filePath);
                    data = default(T);
                    return false;
                }

                Remember(data);
                return true;
            }
        }

        public bool TrySaveData(T data)
        {
            lock (_sync)
            {
                try
                {
                    byte[] bytes = _isText
                        ? Encoding.UTF8.GetBytes((string)(object)data ?? string.Empty)
                        : BinarySerializer.Serialize(data);
                    if (!AtomicFile.WriteFile(_filePath, bytes))
                    {
                        _logger?.LogError("Could not write " + _filePath);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    _logger?.LogException(ex, "Could not write " + _filePath);
                    return false;
                }

                Remember(data);
                return true;
            }
        }

        private void Remember(T data)
        {
            if (_allowCache)
            {
                _cached = data;
                _hasCached = true;
            }
        }
    }
}
