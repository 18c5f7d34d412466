/*
 * Processor with an id, an order, and running and required flags; Execute runs against a remote
 * client control and returns an object.
 */
using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

public interface IClientProcessor {
	bool IsRunning { get; }
	Guid Id { get; }
	int Order { get; }
	bool IsRequired { get; }
	object Execute(IRemoteClientControl clientProcessorExecContext);
}
