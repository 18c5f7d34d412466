/*
 * Defines the serializable messages that the client and server exchange: plain success, error and
 * transfer-complete markers, a transfer header, file chunks, drive information and a keep-alive
 * event. Most of them only hold data. FileChunk works out whether it is the final chunk from its
 * position and size.
 */
using System;
using System.Runtime.Serialization;

using Gardalor.RealTimeFrameProviding;

using Gardalor;

namespace Gardalor.ClientServer
{
	[Serializable]
	[GardalorSerializable]
	public class ServerResponseOk
	{
		public ServerResponseOk()
		{
		}
	}

	/// <summary>
	/// Объект ответа сервера на запрос, содержащий ошибку
	/// </summary>
	[Serializable]
	[GardalorSerializable]
	public class ServerResponseError
	{
		private readonly Exception exception;

		public Exception Exception
		{
			get { return exception; }
		}

		public ServerResponseError(Exception exception)
		{
			this.exception = exception;
		}
	}
	[Serializable]
	[GardalorSerializable]
	public class ServerTransferComplete
	{
	}

	[Serializable]
	[GardalorSerializable]
	public class ServerTransferDataSplitter
	{
		/// <summary>
		/// OptionalField lets older serialized data without these fields still deserialize, leaving
		/// them at their defaults.
		/// </summary>
		[OptionalField]
		public Guid SrcId;
		/// <summary>
		/// The nullable flags keep "not set" separate from an explicit false.
		/// </summary>
		[OptionalField]
		public bool? IsVideoData;
		[OptionalField]
		public bool? IsEndOfData;
		[OptionalField]
		public int Reserved;
		public ServerTransferDataSplitter()
		{
		}
		public ServerTransferDataSplitter(Guid srcId, bool? isVideoData = null, bool? isEndOfData = null, int reserved = 0)
		{
			this.SrcId = srcId;
			this.IsVideoData = isVideoData;
			this.IsEndOfData = isEndOfData;
			this.Reserved = reserved;
		}
	}
	[Serializable]
	[GardalorSerializable]
	public class FileChunk
	{
		private byte[] chunk;
		private long offset;
		private long fileSize;
		public byte[] Chunk
		{
			get { return chunk; }
			set { chunk = value; }
		}

		public long Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public long FileSize
		{
			get { return fileSize; }
			set { fileSize = value; }
		}

		/// <summary>
		/// Chunk must be set before this is read; for example, offset 900 plus a 100-byte chunk
		/// equals a fileSize of 1000, so the result is true.
		/// </summary>
		public bool IsLast
		{
			get { return ((offset + chunk.Length) == fileSize); }
		}
	}

	[Serializable]
	[GardalorSerializable]
	public class ArchiveDriveInfo
	{
		private string name;
		private int totalSize;
		private int freeSpace;
		private System.IO.DriveType driveType;
		public string Name
		{
			get { return name; }
			set { name = value; }
		}
		public int TotalSize
		{
			get { return totalSize; }
			set { totalSize = value; }
		}
		public int FreeSpace
		{
			get { return freeSpace; }
			set { freeSpace = value; }
		}
		public System.IO.DriveType DriveType
		{
			get { return driveType; }
			set { driveType = value; }
		}
	}

	/// <summary>
	/// Событие, обеспечивающее сохранение сессии при сетевых ошибках
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.Guid("E9E7A69C-7EE2-3FEE-A530-9F8A88124FCC")]
	[GardalorSerializable]
	[EventIsUsedInHttpApi]
	public class KeepAliveEvent : RawEvent
	{
	}
}
