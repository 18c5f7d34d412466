/*
 * Sends local files to a server by zipping them into one temporary archive and pushing it in
 * sequential 1 MiB packets. Each packet is a fresh copy of the template request carrying its byte
 * offset and first/last flags. SendFilesAsync runs the transfer on the thread pool and turns any
 * exception into a TransferResult with Error set. Cancel signals the token; at the next packet
 * boundary the loop sends a one-way cancel request and reports IsCancelled. The temporary archive
 * is deleted in every outcome, and a failure to delete is only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.ClientServer;
using Ionic.Zip;

public class PushFileTransfer
{
	private readonly PushFileRequest _pushFileRequest;
	/// <summary>
	/// Replaced on every SendFilesAsync call, so Cancel affects the latest transfer and does
	/// nothing before the first one.
	/// </summary>
	private CancellationTokenSource _cancellationTokenSource;

	/// <summary>
	/// Raised on the background transfer thread, not on the caller's thread.
	/// </summary>
	public event Action<int> ProgressChanged;
	
	public PushFileTransfer( PushFileRequest pushFileRequest)
	{
		if( pushFileRequest == null)
		{
			throw new ArgumentNullException("pushFileRequest");
		}
		_pushFileRequest = pushFileRequest;
	}
	
	public Task<TransferResult> SendFilesAsync( List<string> fileFullPaths)
	{
		_cancellationTokenSource = new CancellationTokenSource();
		return Task.Run( delegate
		{
			try
			{
				return TransferFiles( fileFullPaths, _cancellationTokenSource.Token);
			}
			catch( Exception ex)
			{
				return new TransferResult
				{
					Error = ex
				};
			}
		});
	}
	
	private TransferResult TransferFiles( List<string> fileFullPaths, CancellationToken cancellationToken)
	{
		if( fileFullPaths == null)
		{
			throw new ArgumentNullException("fileFullPaths");
		}

		// All paths are checked before the archive is built, so a missing file fails without
		// creating a temporary file.
		foreach( string filePath in fileFullPaths)
		{
			if( !File.Exists(filePath))
			{
				throw new GardalorException(string.Format("по указанному пути не найден файл для передачи по сети.'{0}'", filePath));
			}
		}

		string zipPath = CreateZipPackage( fileFullPaths);
		try
		{
			int bufferSize = 1048576;
			byte[] buffer = new byte[bufferSize];
			using( FileStream fileStream = new FileStream( zipPath, FileMode.Open, FileAccess.Read))
			{
				long fileLength = fileStream.Length;
				if( fileLength < 1L)
				{
					throw new GardalorException("Размер файла для отправки по сети равен нулю.");
				}
				bool isFirstPacket = true;
				bool isLastPacket = false;
				long bytesSent = 0L;
				while( !isLastPacket)
				{
					// Checked only between packets, so a packet already being sent completes
					// before the cancel request goes out.
					if( cancellationToken.IsCancellationRequested)
					{
						try
						{
							PushFileRequest cancelRequest = _pushFileRequest.CreateNewInstance();
							cancelRequest.CancelFlag = true;
							PushFileRequestSender.SendOneWay( cancelRequest);
						}
						catch( Exception ex)
						{
							throw new GardalorException("Ошибка при попытке остановить передачу файла.", ex);
						}
						return new TransferResult
						{
							IsCancelled = true
						};
					}
					PushFileRequest packetRequest = _pushFileRequest.CreateNewInstance();
					packetRequest.BytesOffset = fileStream.Position;
					int bytesRead = fileStream.Read( buffer, 0, bufferSize);
					// A short read marks the last packet. A 2,500,000-byte archive gives packets
					// of 1,048,576, 1,048,576 and 402,848 bytes, with the third flagged last. An
					// archive of exactly 1,048,576 bytes gives one full packet and then an empty
					// last packet at offset 1,048,576.
					if( bytesRead < bufferSize)
					{
						isLastPacket = true;
					}
					if( bytesRead <= 0)
					{
						bytesRead = 0;
					}
					byte[] packet = new byte[bytesRead];
					Buffer.BlockCopy( buffer, 0, packet, 0, bytesRead);
					packetRequest.Bytes = packet;
					packetRequest.IsFirstPacket = isFirstPacket;
					packetRequest.IsLastPacket = isLastPacket;
					if( isFirstPacket)
					{
						isFirstPacket = false;
					}
					
					object response;
					try
					{
						using( PushFileRequestSender sender = new PushFileRequestSender( packetRequest))
						{
							response = sender.GetResponse();
						}
						bytesSent += ( long)packet.Length;
						// Computed in long before the cast, so large archives do not overflow.
						// After the first packet of 2,500,000 bytes: 100 × 1,048,576 / 2,500,000 =
						// 41.
						ProgressChanged?.Invoke( ( int)(100L * bytesSent / fileLength));
					}
					catch( Exception ex)
					{
						throw new GardalorException("ошибка при передаче файлов по сети.", ex);
					}
					// On the last packet, any response other than ServerTransferComplete ends the
					// transfer with IsIncomplete. On earlier packets the response type is not
					// checked.
					if( !( response is ServerTransferComplete))
					{
						if( isLastPacket)
						{
							return new TransferResult
							{
								IsIncomplete = true
							};
						}
					}
				}
				throw new GardalorException("Произошла ошибка во время передачи файлов по сети. Возможно обрыв соединения с конечным сервером.");
			}
		}
		finally
		{
			// Delete failures are logged rather than thrown so that they do not replace the
			// transfer's own result or exception.
			try
			{
				File.Delete(zipPath);
			}
			catch( Exception ex)
			{
				ErrorLogger.Log( ex, "Не удалось удалить временный архив из папки темп для передачи по сети.");
			}
		}
	}
	
	public void Cancel()
	{
		if( _cancellationTokenSource == null)
		{
			return;
		}
		_cancellationTokenSource.Cancel();
	}
	
	private static string CreateZipPackage( List<string> fileFullPaths)
	{
		// A random file name in the temp folder keeps concurrent transfers from sharing an archive
		// path.
		string text = Path.Combine( Path.GetTempPath(), Path.GetRandomFileName());
		try
		{
			WriteZipArchive( text, fileFullPaths);
		}
		catch( Exception ex)
		{
			throw new GardalorException("Ошибка при попытке собрать zip пакет.", ex);
		}
		if( !File.Exists( text))
		{
			throw new GardalorException(string.Format("По неизвестной причине zip пакет не был создан. '{0}'", text));
		}
		return text;
	}
	
	private static void WriteZipArchive( string outputPath, List<string> filePaths)
	{
		if( string.IsNullOrWhiteSpace( outputPath))
		{
			throw new ArgumentException("outputPath");
		}
		using( ZipFile zipFile = new ZipFile())
		{
			// Directory structure is not kept, so every file lands at the archive root under its
			// bare file name.
			zipFile.AddFiles( filePaths, false, string.Empty);
			zipFile.Save(outputPath);
		}
	}
}
