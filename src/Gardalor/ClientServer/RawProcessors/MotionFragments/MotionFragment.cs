/*
 * Marks a span of motion on one channel between two UTC times; the public get and set accessors
 * let XML serialization read and fill each value.
 */
using System;
using System.Xml.Serialization;

using JetBrains.Annotations;
namespace Gardalor.ClientServer.RawProcessors.MotionFragments
{
	[Serializable]
	[GardalorSerializable]
	[XmlType]
	public class MotionFragment
	{
		public Guid ChannelId
		{
			[UsedImplicitly]
			get;
			[UsedImplicitly]
			set;
		}
		public DateTime StartTimeUtc
		{
			[UsedImplicitly]
			get;
			[UsedImplicitly]
			set;
		}
		public DateTime EndTimeUtc
		{
			[UsedImplicitly]
			get;
			[UsedImplicitly]
			set;
		}
	}
}
