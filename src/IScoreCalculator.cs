/*
 * Scores a Shape against a double threshold and produces a DetectionResult.
 */
using Gardalor.RealTimeFrameProviding;

public interface IScoreCalculator
{
    DetectionResult CalculateScore( Shape shape, double threshold );
}
