using System;
using System.IO;

namespace Gardalor.Log.LogService
{
    // NOTE: Limitation: only structures are supported now
    internal class BinaryLogWriter<T> : IComponentLogger
        where T : struct
    {
        private readonly string _logFileName;
        private readonly string _logFilePath;
        private readonly string _fullPath;

        private FileHeader _currentHeader;

        private readonly byte[] _recordControlBytes = new[] { byte.MaxValue, byte.MaxValue };

        /// <summary>
        /// Each file holds up to 100 MiB (104857600 bytes); three names in all: the live file plus
        /// .1 and .2.
        /// </summary>
        private readonly int _fileSize = 1024 * 1024 * 100;
        private readonly int _logFileCount = 3;

        private readonly StructSerializer<T>  _serializer = new StructSerializer<T>();

        public BinaryLogWriter(string name, string dirPath)
        {
            _logFileName = name;
            _logFilePath = dirPath;
            _fullPath = Path.Combine(dirPath, name);
        }

        public string Name => _logFileName;


        /// <summary>
        /// Throws ArgumentException when data is not a T. A null data also lands there, and
        /// building the message then throws NullReferenceException instead.
        /// </summary>
        public void LogInfo(object data)
        {
            if (!(data is T))
            {
                throw new ArgumentException($"Argument {nameof(data)} have wrong type: {data.GetType().Name} but should be {typeof(T).Name}");
            }

            if (!File.Exists(_fullPath) || _currentHeader == null)
            {
                CreateNewLogFile();
            }

            // Rotation is checked before each write, so a file may pass the size limit by one
            // record before the next call rotates it.
            CheckLogFileForLoop();

            WriteData(data);
        }

        private void CheckLogFileForLoop()
        {
            var fileInfo = new FileInfo(_fullPath);
            if(!fileInfo.Exists)
                return;

            // A file is also rotated once its header time is too old for a two-byte minute offset.
            ushort offset;
            if(fileInfo.Length < _fileSize && TryGetTimeOffset(out offset))
                return;

            RotateLog();

            CreateNewLogFile();
        }

        /// <summary>
        /// Shifts .1 to .2 and so on, dropping the oldest, then renames the live file to .1. Only
        /// the last Move lets its exception escape.
        /// </summary>
        private void RotateLog()
        {
            // Errors are ignored, because Move operation throws exception, if the source file doesn't exist
            try
            {
                File.Delete(_fullPath + "." + (_logFileCount - 1));
            }
            catch (Exception) { }

            // Walks from the highest index down so each Move targets a name that has just been
            // freed.
            for (var i = _logFileCount - 2; i > 0; i--)
            {
                try
                {
                    File.Move(_fullPath + "." + i, _fullPath + "." + (i + 1));
                }
                catch (Exception) {}
            }

            File.Move(_fullPath, _fullPath + ".1");
        }

        private void CreateNewLogFile()
        {
            try
            {
                if (!Directory.Exists(_logFilePath))
                {
                    Directory.CreateDirectory(_logFilePath);
                }

                // The file may be left by a previous run or created by another writer between the
                // caller's check and here; its header is read back and kept.
                if (File.Exists(_fullPath))
                {
                    using (var logFileStream = new FileStream(_fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var logFileReader = new BinaryReader(logFileStream))
                    {
                        _currentHeader = FileHeader.Deserialize(logFileReader.ReadBytes(FileHeader.HeaderSize + sizeof(int)), 0);
                    }
                    return;
                }

                using (File.Create(_fullPath))
                {
                }
            }
            catch (IOException)
            {
                return;
            }

            // A file created here gets a new header.
            _currentHeader = FileHeader.CreateCurrent(_serializer.UnmanagedSize);
            WriteBytes(_currentHeader.Serialize());
        }

        private void WriteData(object data)
        {
            // Write control bytes
            WriteBytes(_recordControlBytes);

            // Write 2 byte offset in minutes
            ushort offset;
            // The return value is ignored: a file past 65535 minutes has just been rotated.
            TryGetTimeOffset(out offset);
            WriteBytes(BitConverter.GetBytes(offset));

            // Write data
            var tmpBuffer = new byte[_serializer.UnmanagedSize];
            _serializer.Serialize(tmpBuffer, (T)data);
            WriteBytes(tmpBuffer);
        }

        private void WriteBytes(byte[] info)
        {
            // The file is reopened in append mode for every write, so a record's control bytes,
            // offset and payload are three separate appends.
            using (var logFileStream = new FileStream(_fullPath, FileMode.Append))
            using (var logFileWriter = new BinaryWriter(logFileStream))
            {
                logFileWriter.Write(info);
            }
        }

        private bool TryGetTimeOffset(out ushort offset)
        {
            offset = 0;
            var offsetInMinutesDouble = (DateTime.UtcNow - _currentHeader.UtcTime).TotalMinutes;
            if (offsetInMinutesDouble > ushort.MaxValue)
            {
                return false;
            }

            // Convert.ToUInt16 rounds to nearest, so 90.6 minutes becomes 91.
            offset = Convert.ToUInt16(offsetInMinutesDouble);
            return true;
        }
    }
}
