/*
 * Requests archive frames for one channel described by receiver parameters, with a cap on buffered
 * video frames and an archive type. The channel id for the base is taken from the receiver
 * parameters. After deserialization an Unknown archive type becomes New, the same value the
 * constructor uses by default.
 */
using System;
using System.Runtime.Serialization;
using Gardalor.Archiving;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ArchiveFramesRequest : MultipleObjectsRequest
	{
		[OptionalField]
		private readonly ArchiveFramesReceiverParams _receiverParams;

		[OptionalField]
		private readonly int _maxBufferedVideoFrames;

		[OptionalField]
		private Gardalor.NewArchive.ArchiveTypes _archiveType;

		public int MaxBufferedVideoFrames
		{
			get { return _maxBufferedVideoFrames; }
		}

		public ArchiveFramesReceiverParams ReceiverParams
		{
			get { return _receiverParams; }
		}

		public Gardalor.NewArchive.ArchiveTypes ArchiveType
		{
			get { return _archiveType; }
		}

		/// <summary>
		/// receiverParams must not be null, because its ChannelId is read in the base call before
		/// any field is set.
		/// </summary>
		public ArchiveFramesRequest(ServerUrls serverUrls, ArchiveFramesReceiverParams receiverParams,
			int maxBufferedVideoFrames, AuthInfo authInfo, Gardalor.NewArchive.ArchiveTypes archiveType = Gardalor.NewArchive.ArchiveTypes.New)
			: base(serverUrls, receiverParams.ChannelId, authInfo)
		{
			_receiverParams = receiverParams;
			_maxBufferedVideoFrames = maxBufferedVideoFrames;
			_archiveType = archiveType;
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			if (_archiveType == Gardalor.NewArchive.ArchiveTypes.Unknown)
			{
				// для совместимости должны работать старые клиенты без поля archiveType
				_archiveType = Gardalor.NewArchive.ArchiveTypes.New;
			}
		}
	}
}
