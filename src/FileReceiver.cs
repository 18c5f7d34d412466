/*
 * Rebuilds a file from a sequence of PushFileRequest packets and signals when the sender goes
 * quiet. The first packet creates or overwrites the file, and each later packet is appended only
 * if its BytesOffset equals the current file length. Each accepted packet restarts a one-shot
 * timer, so Timeout fires once, on a timer thread, after TimeoutInterval milliseconds without a
 * packet. Dispose stops the timer and makes later packets no-ops but keeps the file; DeleteFile
 * removes it separately.
 */
using System;
using System.IO;
using System.Timers;
using Gardalor;
using Gardalor.ClientServer;

internal class FileReceiver : IDisposable
{
  public event Action Timeout;

  private readonly string _filePath;
  public string FilePath
  {
    get { return _filePath; }
  }

  private int _timeoutInterval;
  public int TimeoutInterval
  {
    get { return _timeoutInterval; }
    // Negative values are clamped, so -5 becomes 0, and 0 disables the timeout because
    // RestartTimer then leaves the timer stopped.
    set { _timeoutInterval = value < 0 ? 0 : value; }
  }

  private readonly Timer _timer;

  private bool _isDeleted;

  public FileReceiver(string filePath)
  {
    _filePath = filePath;
    _timer = new Timer();
    _timer.AutoReset = false;
    _timer.Elapsed += TimerElapsed;
  }

  public void Dispose()
  {
    if (_isDeleted)
      return;
    _isDeleted = true;
    Timeout = null;
    using (_timer)
    {
      _timer.Stop();
    }
  }

  public void DeleteFile()
  {
    if (File.Exists(FilePath))
    {
      File.Delete(FilePath);
    }
  }

  public void ReceivePacket(PushFileRequest request)
  {
    if (_isDeleted)
      return;

    if (request.IsFirstPacket)
    {
      try
      {
        using (var fileStream = File.Create(FilePath))
          fileStream.Write(request.Bytes, 0, request.Bytes.Length);
      }
      catch (Exception ex)
      {
        throw new GardalorException("Could not create a destination file or start an entry to receive files over the network.'" + FilePath + "'" , ex);
      }

      RestartTimer();
      return;
    }

    long resultByteSizeForWrite;
    try
    {
      if (!File.Exists(FilePath))
        throw new FileNotFoundException(FilePath);
      using (var fileStream = File.Open(FilePath, FileMode.Open, FileAccess.ReadWrite))
      {
        // A gap or overlap, such as offset 4096 against a 4000-byte file, throws here; the catch
        // below wraps it again, so it ends up as the inner exception.
        if (fileStream.Length != request.BytesOffset)
          throw new GardalorException(string.Format("Invalid Number of bytes.The current file has incorrect size (expected ={0} Byte, current ={1} Byte).", request.BytesOffset, fileStream.Length));

        resultByteSizeForWrite = fileStream.Length;
        fileStream.Position = resultByteSizeForWrite;
        fileStream.Write(request.Bytes, 0, request.Bytes.Length);
      }
    }
    catch (Exception ex)
    {
      throw new GardalorException("Failed to make a post office to the end file while receiving files over the network.'" + FilePath + "'", ex);
    }

    RestartTimer();
  }

  private void RestartTimer()
  {
    _timer.Stop();
    if (TimeoutInterval <= 0)
      return;

    _timer.Interval = TimeoutInterval;
    _timer.Start();
  }

  private void TimerElapsed(object sender, ElapsedEventArgs e)
  {
    // Copied to a local first, so a Dispose that clears Timeout between the check and the call
    // cannot cause a null invocation.
    var handler = Timeout;
    if (handler != null)
      handler();
  }
}
