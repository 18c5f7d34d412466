/*
 * Disposable channel that executes camera commands and raises NewEvent carrying raw events.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ICameraCommandChannel: IDisposable  {
	void Execute(CameraCommand command);

	event EventHandler<EventArg<RawEvent>> NewEvent;
}
