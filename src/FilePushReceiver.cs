/*
 * Assembles a file on disk from network push chunks and raises an event once no chunk has arrived
 * for a set delay. The first packet creates the target file with its bytes. Each later packet is
 * appended only when the file's current length equals the packet's offset, so chunks must arrive
 * in order, with no gaps or repeats. Each successful write restarts a one-shot timer, and its
 * expiry raises TimerElapsed. A delay of zero turns the timer off. After Dispose, writes are
 * ignored and the event has no subscribers.
 */
using System;
using System.IO;
using Gardalor;
using Gardalor.ClientServer;

class FilePushReceiver : IDisposable
{
    readonly string _filePath;
    int _delayMilliseconds;
    readonly System.Timers.Timer _timer;
    bool _disposed;

    /// <summary>
    /// Raised from the timer's Elapsed handler, which System.Timers.Timer runs on a thread-pool
    /// thread when no SynchronizingObject is set, so handlers cannot assume the caller's thread.
    /// </summary>
    public event Action TimerElapsed;

    public string FilePath
    {
        get { return _filePath; }
    }

    public int DelayMilliseconds
    {
        get { return _delayMilliseconds; }
        // Negative values are clamped, so -100 becomes 0, which RestartTimer treats as no timeout.
        set { _delayMilliseconds = value < 0 ? 0 : value; }
    }

    public FilePushReceiver(string path)
    {
        _filePath = path;
        _timer = new System.Timers.Timer();
        // With AutoReset off, the timer fires once per start, and RestartTimer arms it again after
        // each chunk.
        _timer.AutoReset = false;
        _timer.Elapsed += OnTimerElapsed;
    }

    public void Dispose()
    {
        if(_disposed)
            return;
        _disposed = true;

        // Clearing the subscribers means an Elapsed callback that is already queued invokes
        // nothing.
        TimerElapsed = null;
        using (_timer)
        {
            _timer.Stop();
        }
    }

    public void DeleteFile()
    {
        if (File.Exists(FilePath))
            File.Delete(FilePath);
    }

    public void WriteChunk(PushFileRequest request)
    {
        // After disposal, incoming chunks are dropped without an error.
        if(_disposed)
            return;

        // File.Create overwrites any existing file at the path, so a first packet restarts the
        // transfer from zero.
        if (request.IsFirstPacket)
        {
            try
            {
                using (var file = File.Create(FilePath))
                    file.Write(request.Bytes, 0, request.Bytes.Length);
            }
            catch (Exception ex)
            {
                throw new GardalorException(
                    string.Format("Не удалось создать конечный файл или начать запись для получения файлов по сети. '{0}'",
                        FilePath), ex);
            }
            RestartTimer();
            return;
        }

        try
        {
            if (!File.Exists(FilePath))
                throw new FileNotFoundException(FilePath);

            using (var reader = File.Open(FilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                // If the file holds 4096 bytes, the chunk's offset must be 4096; a repeated chunk
                // at 0 or a skipped one at 8192 throws. The catch below also wraps this mismatch.
                if (reader.Length == request.BytesOffset)
                {
                    reader.Position = request.BytesOffset;
                    reader.Write(request.Bytes, 0, request.Bytes.Length);
                }
                else
                {
                    throw new GardalorException(string.Format(
                        "Неверное кол-во байт. У текущего файла неверный размер (Ожидалось={0} Байт, Текущий={1} Байт).",
                        request.BytesOffset, reader.Length));
                }
            }
        }
        catch (Exception ex)
        {
            throw new GardalorException(
                string.Format("Не удалось совершить дозапись в конечный файл во время получения файлов по сети. '{0}'",
                    FilePath), ex);
        }
        // The countdown is rearmed only after a write succeeds; a failed chunk leaves the previous
        // timer running.
        RestartTimer();
    }

    void RestartTimer()
    {
        // Stopping first makes the delay count from this chunk, not from an earlier one.
        _timer.Stop();
        if (DelayMilliseconds <= 0)
            return;

        _timer.Interval = DelayMilliseconds;
        _timer.Start();
    }

    void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        TimerElapsed?.Invoke();
    }
}
