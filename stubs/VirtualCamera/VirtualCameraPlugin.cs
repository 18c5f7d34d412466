// Stand-in for a device-driver plug-in (an IP camera driver pack, none of which ships): it registers one device type, the virtual camera, delivering MJPEG.
using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Registration;
using Gardalor.IpDevices.Util;
using Gardalor.RealTimeFrameProviding;

namespace VirtualCamera
{
	public class VirtualCameraPlugin : IPlugin
	{
		public string Name
		{
			get { return "Virtual camera"; }
		}

		public void Initialize(IPluginHost host)
		{
			host.RegisterDevType(new VirtualCameraDevType());
			host.RegisterMediaStreamInfo(new MediaStream_RegInfo
			{
				DeviceTypeGuid = VirtualCameraDevType.TypeId,
				StreamFormat = VideoStreamFormats.MJPEG
			});
		}
	}

	public class VirtualCameraDevType : DevType_RegInfo
	{
		/// <summary>
		/// The device type a config's channel names (SecChannel.DevTypeId) to be served by the virtual camera.
		/// </summary>
		public static readonly Guid TypeId = new Guid("5D0C1A36-7E2B-4F0D-9B5A-2E64C1A0F7B3");

		public VirtualCameraDevType()
		{
			DeviceTypeGuid = TypeId;
			DevTypeBrandName = "Virtual";
			DevTypeModelName = "Virtual camera";
			AvailableResolutions = new List<Resolution> { new Resolution(VirtualCameraService.Width, VirtualCameraService.Height) };
		}

		public override ICameraServiceProvider GetCameraService(ConnectionParameters connectionParameters, SubStreamParameters[] subStreamParameters)
		{
			return new VirtualCameraService(connectionParameters.Id);
		}
	}
}
