/*
 * Sends an array of core events to be generated as system events, with no channel id. The field is
 * readonly, but the array stays mutable, so its elements can still be replaced.
 */
using System;
using System.Runtime.Serialization;
using Core = Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class GenerateSystemEventsRequest : CommandRequest
	{
		[OptionalField]
		public readonly RealTimeFrameProviding.CoreEvent[] CoreEvents;

		public GenerateSystemEventsRequest(ServerUrls serverUrls, AuthInfo authInfo, RealTimeFrameProviding.CoreEvent[] coreEvents)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			CoreEvents = coreEvents;
		}
	}
}
