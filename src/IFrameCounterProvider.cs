using Gardalor;
using Gardalor.Analysis;
using Gardalor.Analysis.Analyzers.SmokeAndFire;

/// <summary>
/// Supplies counters for received and processed frames.
/// </summary>
public interface IFrameCounterProvider {
	IFrameCounters GetFrameCounters();
}
