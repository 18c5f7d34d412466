/*
 * Disposable service that lists camera stream info and can disconnect from its source.
 */
using Gardalor;
using Gardalor.ClientServer;
using System;
using System.Collections.Generic;

public interface ICameraStreamSource : IService, IDisposable
{
	List<CameraStreamsInfo> GetCameraStreams();
	void Disconnect();
}
