/*
 * Receives a file pushed in packets over the network, buffers it in a temporary file, and unpacks
 * it into a subclass-chosen folder when the last packet arrives. All packets of one transfer share
 * a FileReceiver kept in a static dictionary keyed by the request's FileId, so requests handled by
 * separate processor instances append to the same temp file. Each non-final packet queues a
 * transfer-complete reply, and the final packet triggers unpacking, temp-file removal and the
 * finish hook. A cancel flag, or a gap between packets longer than the timeout, discards the temp
 * file and calls the cancel or abort hook.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.CompilerServices;
using Gardalor.Config;
using Gardalor.Util;

namespace Gardalor.ClientServer
{
  public abstract class PushFileRequestProcessor<TRequestType> : StreamedRequestProcessor<TRequestType, object>
    where TRequestType : PushFileRequest
  {
    private readonly IAuthorizator _authorizator;
    private readonly IServiceFactoryHub _platformServicesProvider;
    private DataQueue<object> _queue;
    /// <summary>
    /// Shared by all instances of this closed generic type, and entries leave only through
    /// RemoveCurrentDataWriter.
    /// </summary>
    private static readonly ConcurrentDictionary<Guid, FileReceiver> ReceivedDataWriters = new ConcurrentDictionary<Guid, FileReceiver>();

    /// <summary>
    /// The processor instance whose handler is subscribed to each writer's timeout.
    /// </summary>
    private static readonly ConditionalWeakTable<FileReceiver, PushFileRequestProcessor<TRequestType>> TimeoutOwners = new ConditionalWeakTable<FileReceiver, PushFileRequestProcessor<TRequestType>>();

    private FileReceiver _receivedDataWriter;

    private Guid _currentReceivedDataWriterId;

    /// <summary>
    /// Copied into each new FileReceiver's TimeoutInterval when the writer is created, so a later
    /// change affects only writers created afterwards.
    /// </summary>
    protected int WaitNextPacketTimeoutMs { get; set; } = 60_000;

    protected PushFileRequestProcessor(IAuthorizator authorizator, IServiceFactoryHub platformServicesProvider)
    {
      _authorizator = authorizator;
      _platformServicesProvider = platformServicesProvider;
      // A 32-entry queue holds the replies, and the same queue is given to the base class through
      // queueReader.
      MaxSentObjects = 5;
      _queue = new DataQueue<object>(32, false, false);
      queueReader = _queue;
    }

    protected abstract string TargetDirectoryPath { get; }

    protected sealed override void _Initialize(TRequestType request)
    {
      // Set before the cancel branch because RemoveCurrentDataWriter finds the writer by this id.
      _currentReceivedDataWriterId = request.FileId;
      if (request.CancelFlag)
      {
        RemoveCurrentDataWriter();
        try
        {
          AfterReceiveCancelled();
        }
        catch (Exception ex)
        {
          throw new GardalorException("Error during dance before receiving a file over the network.", ex);
        }
        return;
      }
      // If two first packets race, AddOrUpdate keeps the writer already stored and disposes the
      // one just created.
      if (!ReceivedDataWriters.ContainsKey(_currentReceivedDataWriterId))
      {
        var dataWriter = CreateDataWriter();
        ReceivedDataWriters.AddOrUpdate(_currentReceivedDataWriterId, dataWriter,
         (guid, writer) =>
         {
           dataWriter.Dispose();
           return writer;
         });
      }
      // Read back from the dictionary so this instance uses whichever writer won any race.
      _receivedDataWriter = ReceivedDataWriters[_currentReceivedDataWriterId];
      WriteFile(request);

      // Non-final packets get a ServerTransferComplete reply, while the final packet queues
      // nothing and goes on to unpacking.
      if (!request.IsLastPacket)
      {
        _queue.Enqueue(new ServerTransferComplete());
        return;
      }
      ArchiveResultAndCopyToOutput();
    }

    protected sealed override bool _WorkDone
    {
      // True once no reply is left in the queue.
      get { return _queue.Count <= 0; }
    }

    protected sealed override void _Release()
    {
      _queue.Clear();
      _queue = null;
    }

    protected override Exception _ValidateRequestSafe(TRequestType request)
    {
      // Superuser or configuration rights allow the push; otherwise the anti-flood check runs, and
      // an access-denied exception naming the concrete processor type is returned rather than
      // thrown.
      if (_authorizator.AuthenticateSuperUser(request.AuthInfo) || _authorizator.CanConfigure(request.AuthInfo))
        return null;

      CheckAntiFloodWhenIncorrectLoginOrPassword();

      return new ServerAccessDeniedException(GetType().Name);
    }

    protected virtual void AfterReceiveFinished() { }

    protected virtual void AfterReceiveCancelled() { }

    protected virtual void AfterReceiveAborted() { }

    protected virtual void BeforeReceiveStarted() { }

    protected sealed override void _PrepareDataForSending(TRequestType request)
    {
    }

    private FileReceiver CreateDataWriter()
    {
      // A random file name in the system temp folder keeps concurrent transfers apart.
      var writer = new FileReceiver(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()))
      {
        TimeoutInterval = WaitNextPacketTimeoutMs
      };

      writer.Timeout += HandlerOnTimeoutBetweenWritesExceeded;
      // Records which instance subscribed, so an instance handling a later packet can remove that
      // instance's handler.
      TimeoutOwners.Add(writer, this);
      return writer;
    }

    private void ArchiveResultAndCopyToOutput()
    {
      if (!Directory.Exists(TargetDirectoryPath))
      {
        try
        {
          Directory.CreateDirectory(TargetDirectoryPath);
        }
        catch (Exception ex)
        {
          throw new GardalorException("Failed to create a final folder to receive files over the network.", ex);
        }
      }

      // The path is read and the timeout unsubscribed before unpacking, so a timeout firing
      // mid-unpack cannot delete the archive.
      var archivePath = _receivedDataWriter.FilePath;
      UnsubscribeCurrentDataWriterTimeout();
      try
      {
        _platformServicesProvider.GetReportService().UnpackToFolder(archivePath, TargetDirectoryPath);
      }
      catch (Exception ex)
      {
        throw new GardalorException("Failed to unpack the resulting archive", ex);
      }
      RemoveCurrentDataWriter();
      try
      {
        AfterReceiveFinished();
      }
      catch (Exception ex)
      {
        throw new GardalorException("Error during dance after receiving a file over the network.", ex);
      }

    }

    private void WriteFile(TRequestType request)
    {
      // BeforeReceiveStarted runs only for the first packet, before its data is written.
      if (request.IsFirstPacket)
      {
        try
        {
          BeforeReceiveStarted();
        }
        catch (Exception ex)
        {
          throw new GardalorException("Error during dance before receiving a file over the network.", ex);
        }
      }
      _receivedDataWriter.ReceivePacket(request);
    }

    private void RemoveCurrentDataWriter()
    {
      UnsubscribeCurrentDataWriterTimeout();
      FileReceiver dataWriter;
      // When no entry exists, because it was already removed or never created, only the
      // unsubscribe above takes effect.
      if (!ReceivedDataWriters.TryRemove(_currentReceivedDataWriterId, out dataWriter))
        return;
      try
      {
        dataWriter.DeleteFile();
      }
      catch (Exception ex)
      {
        // A deletion failure is only logged, and the writer is still disposed.
        Logger.LogException(ex, "Can't delete temp file for receiving data");
      }
      dataWriter.Dispose();
    }

    private void UnsubscribeCurrentDataWriterTimeout()
    {
      FileReceiver dataWriter;
      if (!ReceivedDataWriters.TryGetValue(_currentReceivedDataWriterId, out dataWriter))
        return;

      PushFileRequestProcessor<TRequestType> owner;
      // Removes the handler of the instance that created the writer, which may not be this one.
      if (TimeoutOwners.TryGetValue(dataWriter, out owner))
        dataWriter.Timeout -= owner.HandlerOnTimeoutBetweenWritesExceeded;
    }

    /// <summary>
    /// Runs when the FileReceiver reports no packet within TimeoutInterval; errors from the abort
    /// hook are logged, not rethrown.
    /// </summary>
    private void HandlerOnTimeoutBetweenWritesExceeded()
    {
      RemoveCurrentDataWriter();
      try
      {
        AfterReceiveAborted();
      }
      catch (Exception ex)
      {
        Logger.LogException(ex, "Error during the dance after the cliff of the connection.");
      }
    }
  }
}
