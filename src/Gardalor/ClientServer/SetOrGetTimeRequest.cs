/*
 * Asks to read or to set a time, with the action choosing the mode. SetTimeInUtcTicks holds a UTC
 * time as DateTime ticks in 100-nanosecond units, so one second equals 10,000,000 ticks.
 * McTimeStatus carries ticks, a daylight-saving flag and a UTC offset.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class SetOrGetTimeRequest : MultipleObjectsRequest
	{
		[GardalorSerializable]
		[Serializable]
		public enum SetOrGetTimeAction
		{
			Get,
			Set = 2
		}

		[GardalorSerializable]
		[Serializable]
		public class McTimeStatus
		{
			[OptionalField]
			private long utcTicks;
			public long UtcTicks
			{
				get { return utcTicks; }
				set { utcTicks = value; }
			}

			[OptionalField]
			private bool isDaylightSavingTime;
			public bool IsDaylightSavingTime
			{
				get { return isDaylightSavingTime; }
				set { isDaylightSavingTime = value; }
			}

			[OptionalField]
			private TimeSpan utcOffset;
			public TimeSpan UtcOffset
			{
				get { return utcOffset; }
				set { utcOffset = value; }
			}
		};

		[OptionalField]
		private SetOrGetTimeAction action;
		public SetOrGetTimeAction Action
		{
			get { return action; }
			set { action = value; }
		}

		[OptionalField]
		private long setTimeInUtcTicks = default(long);
		public long SetTimeInUtcTicks
		{
			get { return setTimeInUtcTicks; }
			set { setTimeInUtcTicks = value; }
		}

		public SetOrGetTimeRequest(ServerUrls serverUrls, AuthInfo authInfo, SetOrGetTimeAction action, long setTimeInUtcTicks)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.action = action;
			this.setTimeInUtcTicks = setTimeInUtcTicks;
		}
	}
}
