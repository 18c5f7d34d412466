using Gardalor;
using Gardalor.ClientServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

/// <summary>
/// Sends files to the server in chunks.
/// </summary>
public class FileSender : IDisposable
{
  /// <summary>
  /// Request.
  /// </summary>
  private readonly PushFileRequest _pushFileRequest;

  /// <summary>
  /// Token.
  /// </summary>
  private CancellationTokenSource _cancellationTokenSource;

  /// <summary>
  /// Whether the object is disposed.
  /// </summary>
  private bool _isDisposed;

  /// <summary>
  /// Creates a zip archive.
  /// </summary>
  /// <param name="fileFullPaths">Paths to the files to pack.</param>
  /// <returns>Path to zip.</returns>
  private static async Task<string> CreateArchiveAsync(List<string> fileFullPaths) {
    // All paths are checked before compressing, so a missing file fails before any archive is
    // written.
    foreach (var fileFullPath in fileFullPaths) {
      if (!File.Exists(fileFullPath)) {
        throw new GardalorException("The specified path is not found file for transmission over the network. '" + fileFullPath + "'");
      }
    }

    // A random name in the temp folder keeps concurrent senders from colliding.
    string zipPackagePath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    try {
      await ZipArchiveWriter.CreateZipAsync(fileFullPaths, zipPackagePath);
    } catch (Exception exception) {
      throw new GardalorException("Error trying to collect a zip package.", exception);
    }

    // The compressor may return without error yet produce no file, so its output is checked
    // explicitly.
    if (!File.Exists(zipPackagePath)) {
      throw new GardalorException("For an unknown reason, the zip package was not created.'" + zipPackagePath + "'");
    }

    return zipPackagePath;
  }

  /// <summary>
  /// Raised when the archive has been created.
  /// </summary>
  public event Action ArchiveCreated;

  /// <summary>
  /// Use to specify the percentage of completion.
  /// </summary>
  public event Action<int> ProgressChanged;

  /// <summary>
  /// Packs the files into an archive and sends it to the server.
  /// </summary>
  /// <param name="fileFullPaths">Paths to the files to send.</param>
  /// <returns>Result of the operation.</returns>
  public async Task<OperationStatus> SendFilesAsync(List<string> fileFullPaths) {
    if (fileFullPaths == null) {
      throw new ArgumentNullException(nameof(fileFullPaths));
    }

    // Each call replaces the source, so CancelTransfer affects only the most recent send.
    _cancellationTokenSource = new CancellationTokenSource();

    string zipPackagePath = await CreateArchiveAsync(fileFullPaths);

    // A cancel requested while the archive was being built ends here, before the event and before
    // any contact with the server.
    if (_cancellationTokenSource.Token.IsCancellationRequested) {
      return new OperationStatus {
        IsAborted = true
      };
    }

    ArchiveCreated?.Invoke();

    try {
      return await TransmitFileAsync(zipPackagePath, _cancellationTokenSource.Token);
    } catch (Exception exception) {
      return new OperationStatus {
        Error = exception
      };
    } finally {
      // A failed delete is only logged, so it never replaces the transfer result.
      try {
        File.Delete(zipPackagePath);
      } catch (Exception exception) {
        LogHost.LogException(exception, "Failed to delete a temporary archive from the folder pace for transmission over the network.");
      }
    }
  }

  /// <summary>
  /// Sends a file to the server.
  /// </summary>
  /// <param name="fileFullPath">The path to the file to send.</param>
  /// <returns>Result of the operation.</returns>
  public async Task<OperationStatus> SendFileAsync(string fileFullPath) {
    _cancellationTokenSource = new CancellationTokenSource();

    // A single file is sent as it is, but the event is still raised so subscribers see the same
    // sequence as for several files.
    ArchiveCreated?.Invoke();

    try {
      return await TransmitFileAsync(fileFullPath, _cancellationTokenSource.Token);
    } catch (Exception exception) {
      return new OperationStatus {
        Error = exception
      };
    }
  }

  /// <summary>
  /// Cancels the transfer. Canceling an action may require a few seconds of waiting.
  /// </summary>
  public void CancelTransfer() {
    _cancellationTokenSource?.Cancel();
  }

  /// <summary>
  /// Sends the file to the server in chunks.
  /// </summary>
  /// <param name="fileFullPath">The path to the file to send.</param>
  /// <param name="cancellationToken">The token.</param>
  /// <returns>Result of the operation.</returns>
  private async Task<OperationStatus> TransmitFileAsync(string fileFullPath, CancellationToken cancellationToken) {
    // The loop makes blocking SendRequest calls, so it runs as a long-running task instead of
    // holding a pool thread.
    return await Task.Factory.StartNew(() => {
      try {
        int maxPartFileLength = 1048576;
        byte[] buffer = new byte[maxPartFileLength];

        using (FileStream fileStream = new FileStream(fileFullPath, FileMode.Open, FileAccess.Read)) {
          long fileSize = fileStream.Length;

          // An empty file is never sent.
          if (fileSize < 1) {
            throw new GardalorException("The file size for sending over the network is zero.");
          }

          bool isFirstSend = true;
          bool isLast = false;

          long sentBytes = 0;

          while (!isLast) {
            // Cancellation is checked only between chunks, so a chunk already in flight finishes
            // first. The server is then told to stop with a separate cancel request.
            if (cancellationToken.IsCancellationRequested) {
              try {
                var item = _pushFileRequest.CreateNewInstance();
                item.CancelFlag = true;

                ServerConnection.SendRequest(item);
              } catch (Exception ex) {
                throw new GardalorException("Error trying to stop the file transfer.", ex);
              }

              return new OperationStatus {
                IsAborted = true
              };
            }

            // Dispose only sets a flag, so the transfer stops at the next chunk boundary rather
            // than mid-send.
            if (_isDisposed) {
              throw new GardalorException("Was called transmitte disputes until the data transfer");
            }

            var chunk = _pushFileRequest.CreateNewInstance();
            // The position is taken before Read, so the offset is the start of this chunk in the
            // file.
            chunk.BytesOffset = fileStream.Position;

            int length = fileStream.Read(buffer, 0, maxPartFileLength);

            // A short read marks the final chunk. A 2.5 MB file goes as 1 MB, 1 MB, then 0.5 MB
            // flagged as last.
            if (length < maxPartFileLength) {
              isLast = true;
            }

            // Read returns 0 at end of stream. A file whose size is an exact multiple of 1 MB, say
            // 2097152 bytes, is sent as two full chunks followed by an empty last packet.
            if (length <= 0) {
              length = 0;
            }

            // Each packet gets its own array of exactly the bytes read, because the shared buffer
            // is overwritten on the next pass.
            byte[] array = new byte[length];
            Buffer.BlockCopy(buffer, 0, array, 0, length);
            chunk.Bytes = array;
            chunk.IsFirstPacket = isFirstSend;
            chunk.IsLastPacket = isLast;

            if (isFirstSend) {
              isFirstSend = false;
            }

            var request = chunk;
            object operationResult;

            try {
              operationResult = ServerConnection.SendRequest(request);
              sentBytes += array.Length;
              // Multiplying before dividing keeps integer precision. For a 3145728-byte file, the
              // first chunk reports 100 * 1048576 / 3145728 = 33.
              ProgressChanged?.Invoke((int)(100L * sentBytes / fileSize));
            } catch (Exception ex) {
              throw new GardalorException("Error transmitting files over the network.", ex);
            }

            if (!(operationResult is ServerTransferComplete)) {
              if (isLast) {
                return new OperationStatus {
                  IsCompleted = true
                };
              }
            }
          }

          throw new GardalorException("An error occurred during the transfer of files over the network.You can break the connection with the end server.");
        }
      } catch (TaskCanceledException) {
        // ignored
      }

      return new OperationStatus {
        IsCompleted = true
      };
    }, TaskCreationOptions.LongRunning);
  }

  /// <summary>
  /// Free up resources and terminate working threads.
  /// </summary>
  public void Dispose() {
    _isDisposed = true;

    ArchiveCreated = null;
    ProgressChanged = null;
  }

  /// <summary>
  /// Sends files to the server in chunks.
  /// </summary>
  /// <param name="pushFileRequest">Request file.</param>
  public FileSender(PushFileRequest pushFileRequest) {
    if (pushFileRequest == null) {
      throw new ArgumentNullException(nameof(pushFileRequest));
    }

    _pushFileRequest = pushFileRequest;
  }
}
