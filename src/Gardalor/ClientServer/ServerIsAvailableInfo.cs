/*
 * Carries a server's id and availability flags, marked for both .NET serialization and the
 * Gardalor serializer.
 */
using System;

namespace Gardalor.ClientServer
{
	[Serializable]
	[GardalorSerializable]
	public class ServerIsAvailableInfo
	{
		private Guid serverId;
		private bool isActive;

		/// <summary>
		/// OptionalField lets data written without these two fields still deserialize, and the
		/// missing flags then stay false.
		/// </summary>
		[System.Runtime.Serialization.OptionalField]
		private bool _isApplyingSingleServerConfig;
		
		[System.Runtime.Serialization.OptionalField]
		private bool _isErrorInFramesSaving;

		public Guid ServerId
		{
			get { return serverId; }
			set { serverId = value; }
		}

		public bool IsActive
		{
			get { return isActive; }
			set { isActive = value; }
		}

		public bool IsApplyingSingleServerConfig
		{
			get { return _isApplyingSingleServerConfig; }
			set { _isApplyingSingleServerConfig = value; }
		}

		public bool IsErrorInFramesSaving
		{
			get { return _isErrorInFramesSaving; }
			set { _isErrorInFramesSaving = value; }
		}
	}
}
