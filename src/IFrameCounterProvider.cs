/*
 * Contract with a single method that returns an IFrameCounters instance.
 */
using Gardalor;
using Gardalor.Analysis;

public interface IFrameCounterProvider {
	IFrameCounters GetFrameCounters();
}
