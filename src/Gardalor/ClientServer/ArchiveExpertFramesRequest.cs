/*
 * Asks for archive frames by explicit video and sound frame links within a playback session, with
 * a direction, a speed and a frame-skipping flag. Every value is set once in the constructor and
 * read back through getters. The lists are returned as the same instances that were passed in, so
 * callers can still change their contents.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gardalor.Archiving;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ArchiveExpertFramesRequest : MultipleObjectsRequest
	{
		[OptionalField]
		private readonly List<FrameLink> _videoLinks;

		[OptionalField]
		private readonly List<FrameLink> _soundLinks;

		[OptionalField]
		private readonly Guid _sessionId;

		[OptionalField]
		private readonly bool _isForward;

		[OptionalField]
		private readonly double _speed;

		[OptionalField]
		private readonly bool _canSkipFrames;

		public List<FrameLink> VideoLinks { get { return _videoLinks; } }
		public List<FrameLink> SoundLinks { get { return _soundLinks; } }
		public Guid SessionId { get { return _sessionId; } }
		public bool IsForward { get { return _isForward; } }
		public double Speed { get { return _speed; } }
		public bool CanSkipFrames { get { return _canSkipFrames; } }

		/// <summary>
		/// The base gets Guid.Empty as channel id, so the frame links alone say what to read.
		/// </summary>
		public ArchiveExpertFramesRequest(ServerUrls serverUrls, List<FrameLink> videoLinks, List<FrameLink> soundLinks, Guid sessionId, bool isForward, double speed, bool canSkipFrames, AuthInfo authInfo)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			_videoLinks = videoLinks;
			_soundLinks = soundLinks;
			_sessionId = sessionId;
			_isForward = isForward;
			_speed = speed;
			_canSkipFrames = canSkipFrames;
		}
	}
}
