/*
 * Raised when a camera has no enabled stream, or none with a given role; the message embeds the
 * camera id and the role when one is given.
 */
using System;

namespace Gardalor.Config.CameraStreams
{
	[Serializable]
	[GardalorSerializable]
	public class StreamTypeNotFoundException : GardalorException
	{
		public StreamTypeNotFoundException(Guid cameraId, CameraStreamRole cameraStreamRole) 
			: base(
				$"At the camera {cameraId} not found suitable stream for destination {cameraStreamRole}.")
		{ }

		public StreamTypeNotFoundException(Guid cameraId)
			: base($"At the camera {cameraId} Not found available streams.")
		{ }
	}
}
