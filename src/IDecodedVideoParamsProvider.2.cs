/*
 * Disposable provider that picks decoding settings for a requested stream resolution and signals
 * when its parameters change.
 */
using System;

public interface IDecodedVideoParamsProvider : IDisposable
{
	event Action ParamsChanged;
	DecodingSettings GetOptimalDecodedVideoParams(StreamResolutionKey requestedVideoParams);
}
