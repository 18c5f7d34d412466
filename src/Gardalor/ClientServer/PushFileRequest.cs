/*
 * Base class for requests that push a file in chunks. Each request carries bytes, their offset,
 * flags for the first and last chunk, and a cancel flag, all of them writable. FileId ties
 * together the chunks of one file.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public abstract class PushFileRequest : MultipleObjectsRequest
	{
		[OptionalField]
		private long _bytesOffset = 0;

		[OptionalField]
		private bool _isFirstPacket = false;

		[OptionalField]
		private bool _isLastPacket = false;

		[OptionalField]
		private byte[] _bytes = null;

		[OptionalField]
		private bool _cancelFlag = false;

		protected abstract PushFileRequest CreateNewInstanceInternal();

		public long BytesOffset
		{
			get { return _bytesOffset; }
			set { _bytesOffset = value; }
		}

		public bool IsFirstPacket
		{
			get { return _isFirstPacket; }
			set { _isFirstPacket = value; }
		}

		public bool IsLastPacket
		{
			get { return _isLastPacket; }
			set { _isLastPacket = value; }
		}

		public byte[] Bytes
		{
			get { return _bytes; }
			set { _bytes = value; }
		}

		public bool CancelFlag
		{
			get { return _cancelFlag; }
			set { _cancelFlag = value; }
		}

		/// <summary>
		/// Each new instance gets a fresh id from the initializer; CreateNewInstance then
		/// overwrites it with the file's existing id.
		/// </summary>
		[OptionalField]
		private Guid _fileId = Guid.NewGuid();
		public Guid FileId
		{
			get { return _fileId; }
		}

		protected PushFileRequest(ServerUrls serverUrls, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
		}

		/// <summary>
		/// Builds the next request for the same file. The subclass creates the object, and its
		/// FileId is then set to this one's. The other fields keep whatever
		/// CreateNewInstanceInternal gave them, and a null result throws here.
		/// </summary>
		public PushFileRequest CreateNewInstance()
		{
			PushFileRequest newInstance = CreateNewInstanceInternal();
			newInstance._fileId = _fileId;

			return newInstance;
		}
	}
}
