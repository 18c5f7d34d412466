/*
 * Measures the loudness of 16-bit audio frames as an average absolute deviation from the frame
 * mean, and keeps the last 100 measurements in a ring buffer. Process computes a level, stores it,
 * and reports it alongside the average of the stored history as the background.
 */
using System;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.RealTimeFrameProviding;

public class SoundLevelDetector
{
	public Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters Parameters => parameters;
	private Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters parameters;

	/// <summary>
	/// Slots set to -1 are unfilled, and GetBackgroundLevel skips them through its &gt;= 0 test.
	/// </summary>
	private double[] levelHistory;
	private int historyIndex;

	public SoundLevelDetector(Gardalor.Analysis.SoundAnalysis.SoundDetectorParameters parameters)
	{
      this.parameters = parameters;
      this.levelHistory = new double[100];
		for (int i = 0; i < this.levelHistory.Length; i++)
			this.levelHistory[i] = -1;
		this.historyIndex = 0;
	}
	/// <summary>
	/// Averages only filled slots, so after one Process call the background equals that level; with
	/// nothing stored it returns 0.
	/// </summary>
	private double GetBackgroundLevel()
	{
     int i = 0;
		double sum = 0;
		int count = 0;
		for (; i < this.levelHistory.Length; i++)
		{
			if (this.levelHistory[i] >= 0)
			{
				sum += this.levelHistory[i];
				count++;
			}
		}
		if (count > 0)
			return (sum / count);
		return 0;
	}
	/// <summary>
	/// Wraps the index before writing, so the 101st value overwrites the oldest slot.
	/// </summary>
	private void AddLevel(double value)
	{
		if (this.historyIndex >= this.levelHistory.Length)
			this.historyIndex = 0;
		this.levelHistory[this.historyIndex] = value;
		this.historyIndex++;
	}

	public static double ComputeDeviation(IAudioBuffer sFrame)
	{
		double deviationSum = 0;
		double mean = 0;
      // Each sample is two bytes read with BitConverter; an empty buffer makes the mean 0/0, so
      // the result is NaN and never counts toward the background.
      int sampleCount = sFrame.Data.Length / 2;
		var samples = new double[sampleCount];
      int i;
		for (i = 0; i < sFrame.Data.Length; i += 2)
		{
			Int16 value = BitConverter.ToInt16(sFrame.Data, i);
			mean += value;
			samples[i / 2] = value;
		}
		// Divides by the sample count. Example: 4 samples of 100 give mean 400/4 = 100.
		mean = mean / sampleCount;
		for (i = 0; i < sampleCount; i++)
		{
			var value = samples[i];
			deviationSum += Math.Abs(mean - value);
		}
		// Divides by byte count then by 2, so results are a quarter of the mean absolute deviation.
		return deviationSum / sFrame.Data.Length / 2d;
	}



	/// <summary>
	/// Stores the level before averaging, so the reported background already includes this frame.
	/// </summary>
	public SoundDetectorData Process(IAudioBuffer sFrame)
	{
		double level = SoundLevelDetector.ComputeDeviation(sFrame);
		this.AddLevel(level);
		return new SoundDetectorData()
		{
			Level = level,
			BkgLevel = this.GetBackgroundLevel(),
			Spectr = null,
			DetectLevel = 2000
		};
	}



}
