/*
 * Disposable contract that executes camera commands and raises raw events as they occur.
 */
using System;

using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface ICameraCommandExecutor : IDisposable
{
	void Execute(CameraCommand command);

	event EventHandler<EventArg<RawEvent>> NewEvent;
}
