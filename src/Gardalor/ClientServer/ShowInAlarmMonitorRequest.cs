/*
 * Asks to show a message for a channel in the alarm monitor. The channel travels in ChId while the
 * base gets Guid.Empty, and both values stay writable.
 */
using System;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class ShowInAlarmMonitorRequest : CommandRequest
	{
		private Guid chId;
		private string msg;

		public Guid ChId
		{
			get { return chId; }
			set { chId = value; }
		}

		public string Msg
		{
			get { return msg; }
			set { msg = value; }
		}

		public ShowInAlarmMonitorRequest(ServerUrls serverUrls, AuthInfo authInfo, Guid chId, string msg)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.chId = chId;
			this.msg = msg;
		}
	}
}
