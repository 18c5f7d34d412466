using System;
using System.Runtime.Serialization;
using Core = Gardalor.RealTimeFrameProviding;

namespace Gardalor.ClientServer
{
	/// <summary>
	/// Asks the server to raise the given core events. The array is optional and may deserialize as
	/// null.
	/// </summary>
	[GardalorSerializable]
	[Serializable]
	public class GenerateSystemEventsRequest : CommandRequest
	{
		[OptionalField]
		public readonly Core.CoreEvent[] CoreEvents;

		public GenerateSystemEventsRequest(ServerUrls serverUrls, AuthInfo authInfo, Core.CoreEvent[] coreEvents)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			CoreEvents = coreEvents;
		}
	}
}
