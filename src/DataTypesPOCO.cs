using System;
using System.Collections.Generic;
using Gardalor.Analysis;
using Gardalor.Config;

public static class KMedoidsClustering
{
	/// <summary>
	/// Alternates between assigning every point to its nearest live medoid and moving each medoid
	/// to the member with the smallest summed distance to its cluster, until no medoid moves or
	/// maxIterations runs out. It then drops the spareCount smallest clusters by setting their
	/// medoid to -1. It returns the largest point-to-medoid distance from the last assignment pass,
	/// or a penalty when a surviving cluster is tiny.
	/// </summary>
	private static Double ImproveMedoids(Int32 pointCount, Int32 clusterCount, Double[,] distances, ref Int32[] medoids, Int32 maxIterations, Byte spareCount = (Byte)0)
	{
		var clusters = new List<Int32>[clusterCount];

		for (var index = 0; index < clusterCount; index++)
			clusters[index] = new List<Int32>();

		var maxDistance = 0D;
		var smallestSize = (Double)pointCount;
		var smallestCluster = 0;

		for (var iteration = 0; iteration < maxIterations; iteration++)
		{
			maxDistance = 0D;

			for (var point = 0; point < pointCount; point++)
			{
				var nearest = 0;
				var nearestDistance = distances[point, medoids[0]];

				for (var k = 1; k < clusterCount; k++)
				{
					var medoid = medoids[k];

					// A -1 medoid marks a cluster that was emptied or dropped, so it never
					// attracts points.
					if (medoid != -1 && distances[point, medoid] < nearestDistance)
					{
						nearestDistance = distances[point, medoid];
						nearest = k;
					}
				}

				clusters[nearest].Add(point);
				if (nearestDistance > maxDistance)
					maxDistance = nearestDistance;
			}

			smallestSize = (Double)pointCount;
			var changed = false;

			for (var cluster = 0; cluster < clusterCount; cluster++)
			{
				// Starts above any possible cluster cost as long as each distance is at most
				// DistanceLimits.MaxDistance, so the first candidate always wins. An empty cluster
				// keeps -1 and drops out of later assignments.
				var bestCost = (DistanceLimits.MaxDistance * pointCount) * pointCount + 1D;
				var bestMedoid = -1;
				var candidate = 0;

				if ((double)clusters[cluster].Count < smallestSize)
				{
					smallestSize = (Double)clusters[cluster].Count;
					smallestCluster = cluster;
				}

				while (candidate < clusters[cluster].Count)
				{
					var cost = 0D;
					var member = 0;

					while (member < clusters[cluster].Count)
					{
						cost += distances[clusters[cluster][candidate], clusters[cluster][member]];
						member++;
					}

					if (cost < bestCost)
					{
						bestMedoid = clusters[cluster][candidate];
						bestCost = cost;
					}

					candidate++;
				}

				if (bestMedoid != medoids[cluster])
				{
					medoids[cluster] = bestMedoid;
					changed = true;
				}
			}

			// Exits before the clear below, so the clusters keep the final assignment that the
			// spare-removal loop measures.
			if (!changed || iteration == maxIterations - 1)
				break;

			var k2 = 0;

			while (k2 < clusterCount)
			{
				clusters[k2].Clear();
				k2++;
			}
		}

		var removed = (Byte)0;

		// Each pass drops the current smallest live cluster, then rescans the remaining live
		// clusters to find the next one.
		while (removed < spareCount)
		{
			if (smallestCluster == -1)
				break;

			medoids[smallestCluster] = -1;
			smallestSize = (Double)pointCount;
			smallestCluster = -1;
			var k3 = 0;

			while (k3 < clusterCount)
			{
				if (medoids[k3] >= 0 && clusters[k3].Count < smallestSize)
				{
					smallestSize = (Double)clusters[k3].Count;
					smallestCluster = k3;
				}

				k3++;
			}

			removed++;
		}

		// A surviving cluster with fewer than two points makes the result a penalty of MaxDistance
		// times pointCount, e.g. ten times MaxDistance for 10 points, instead of the radius.
		if (smallestSize < 2D)
			return DistanceLimits.MaxDistance * pointCount;

		return maxDistance;
	}

	/// <summary>
	/// Seeds clusterCount distinct medoids at random and refines them. Because Random is created
	/// unseeded here, results can differ between calls.
	/// </summary>
	public static Double ClusterRandomStart(Int32 pointCount, Int32 clusterCount, Double[,] distances, out Int32[] medoids, Int32 maxIterations = 100)
	{
		medoids = new Int32[clusterCount];

		// Too few points to cluster: each point becomes its own medoid, and the extra slots repeat
		// point 0. For example, 3 points with 5 clusters gives {0,1,2,0,0}, with cost 0.
		if (pointCount <= clusterCount)
		{
			var index = 0;

			while (index < pointCount)
			{
				medoids[index] = index;
				index++;
			}

			var rest = pointCount;

			while (rest < clusterCount)
			{
				medoids[rest] = 0;
				rest++;
			}

			return 0D;
		}

		var random = new Random();
		var candidates = new List<Int32>(pointCount);
		var point = 0;

		while (point < pointCount)
		{
			candidates.Add(point);
			point++;
		}

		var cluster = 0;

		while (cluster < clusterCount)
		{
			var pick = random.Next(candidates.Count);
			medoids[cluster] = candidates[pick];
			// Removing the picked point keeps every seed distinct.
			candidates.RemoveAt(pick);
			cluster++;
		}

		return ImproveMedoids(pointCount, clusterCount, distances, ref medoids, maxIterations);
	}

	/// <summary>
	/// Runs the refinement with spareCount extra clusters and then discards the smallest ones.
	/// </summary>
	public static Double ClusterWithSpareMedoids(Int32 pointCount, Int32 clusterCount, Double[,] distances, out Int32[] medoids, Byte spareCount, Int32 maxIterations = 100)
	{
		// In this short path the array has only clusterCount slots, and no spares are seeded.
		if (pointCount <= clusterCount + (Int32)spareCount)
		{
			medoids = new Int32[clusterCount];
			var index = 0;

			while (index < pointCount && index < clusterCount)
			{
				medoids[index] = index;
				index++;
			}

			var rest = pointCount;

			while (rest < clusterCount)
			{
				medoids[rest] = 0;
				rest++;
			}

			return 0D;
		}

		var allMedoids = new Int32[clusterCount + (Int32)spareCount];
		var random = new Random();
		var candidates = new List<Int32>(pointCount);
		var point = 0;

		while (point < pointCount)
		{
			candidates.Add(point);
			point++;
		}

		var spare = 0;

		// Each spare seed is the remaining point with the largest total distance to all points. On
		// ties, the lowest index is kept.
		while (spare < (Int32)spareCount)
		{
			var farthest = 0;
			var farthestSum = 0D;
			var candidate = 0;

			while (candidate < pointCount)
			{
				if (candidates.Contains(candidate))
				{
					var sum = 0D;
					var other = 0;

					while (other < pointCount)
					{
						sum += distances[candidate, other];
						other++;
					}

					if (sum > farthestSum)
					{
						farthestSum = sum;
						farthest = candidate;
					}
				}

				candidate++;
			}

			allMedoids[spare] = farthest;
			candidates.Remove(farthest);
			spare++;
		}

		// The slots after the spares are filled with random distinct points.
		var slot = (Int32)spareCount;

		while (slot < clusterCount + (Int32)spareCount)
		{
			var pick = random.Next(candidates.Count);
			allMedoids[slot] = candidates[pick];
			candidates.RemoveAt(pick);
			slot++;
		}

		var result = ImproveMedoids(pointCount, clusterCount + (Int32)spareCount, distances, ref allMedoids, maxIterations, spareCount);
		var kept = new List<Int32>();

		// Drops -1 entries from removed or emptied clusters, so the output can be shorter than
		// clusterCount plus spareCount.
		for (var k = 0; k < allMedoids.Length; k++)
			if (allMedoids[k] >= 0)
				kept.Add(allMedoids[k]);

		medoids = kept.ToArray();
		return result;
	}
}

public class SensitivitySettings
{
	public Byte LevelOne;
	public Byte LevelTwo;
	public Byte LevelThree;
	public Int32 Capacity;
	public Int32 Tolerance;
	public Int32 Margin;

	/// <summary>
	/// Tolerance and margin are scaled from percent to fractions, e.g. 50 becomes 0.5, before the
	/// three level bytes are filled through the ref arguments.
	/// </summary>
	public SensitivitySettings(Int32 capacity, Int32 tolerance, Int32 margin)
	{
		Capacity = capacity;
		Tolerance = tolerance;
		Margin = margin;
		ColorConverter.HsvToRgb((Double)capacity, (Double)tolerance / 100D, (Double)margin / 100D, ref LevelOne, ref LevelTwo, ref LevelThree);
	}
}

public class ChannelSettings
{
	public Boolean ShowOverlays = true;
	public Boolean ShowLabels = true;
	public Boolean ShowTitles = true;
	public Double SampleIntervalSeconds = 5D;
	public Double ReconnectDelaySeconds = 10D;
	/// <summary>
	/// Volatile fields let another thread see a new value without locking, for example when a stop
	/// is requested while a loop is reading IsActive.
	/// </summary>
	public volatile Boolean IsActive = true;
	public Double MaxClipLengthSeconds = 2500D;
	public Int32 MinimumRegionCount = 1;
	public List<MDZone> MotionZones = new List<MDZone>();

	public Boolean EnableFaceDetection;
	public Boolean EnableMotionDetection;
	public FdModes FaceDetectorMode;
	public Boolean IsRecordingEnabled;
	public Boolean IsAlarmEnabled;
	public Boolean IsNotificationEnabled;
	public Boolean IsAudioEnabled;
	public ChannelArchiveModes ArchiveMode;
	public WeekIntervals ArchiveSheduleWeekIntervals;
	public Boolean UseSchedule;
	public Double MotionThreshold;
	public Double ObjectThreshold;
	public volatile Boolean IsRunning;
	public Boolean IsPaused;
	public volatile Boolean IsStopRequested;
	public volatile Boolean IsBusy;
	public Boolean IsDirty;
	public Boolean IsLoaded;
	public const Int32 VersionNumber = 1;
	public Boolean IsCloudUploadEnabled;
	public Double ArchiveDurationSeconds;
	public Boolean IsTracking;
}
