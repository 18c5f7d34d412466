/*
 * Asks for information about a named drive, or asks to format or mount it. The action and the
 * drive name are both optional for serialization and stay writable after construction. The base
 * channel id is always Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
	[GardalorSerializable]
	[Serializable]
	public class DriveHardwareRequest : MultipleObjectsRequest
	{
		[Serializable]
		[GardalorSerializable]
		public enum SetDriveHardwaresAction
		{
			Info = 0,
			Format = 2,
			Mount = 4
		}

		[OptionalField]
		private SetDriveHardwaresAction action;
		public SetDriveHardwaresAction Action
		{
			get { return action; }
			set { action = value; }
		}

		[OptionalField]
		private string driveName;
		public string DriveName
		{
			get { return driveName; }
			set { driveName = value; }
		}

		public DriveHardwareRequest(ServerUrls serverUrls, AuthInfo authInfo, SetDriveHardwaresAction action, string driveName)
			: base(serverUrls, Guid.Empty, authInfo)
		{
			this.action = action;
			this.driveName = driveName;
		}
	}
}
