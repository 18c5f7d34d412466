/*
 * Loads one comparison per file from the folder named after a camera ID. Line one of each file
 * holds the score, line two is skipped, and every later line is one cluster of seven
 * whitespace-separated fields. The file name gives the sample's object ID and the folder name the
 * target ID, so the file named after the folder becomes the reference for matching.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using Gardalor.Analysis.NeuroTracking;

public class ObjectComparisonLoader {
	public List<ObjectComparison> LoadComparisons(string path, string cam) {
		List<ObjectComparison> objectComparison = new List<ObjectComparison>();
		string[] files = Directory.GetFiles(Path.Combine(path, cam));
		foreach(string file in files) {
			List<string> data = new List<string>();

			using (TextReader reader = File.OpenText(file)) {
				string str;
				while ((str = reader.ReadLine()) != null) {
					data.Add(str);
				}
			}

			ObjectComparison chipCompare = new ObjectComparison();
			// The score and all cluster fields use invariant culture, so a dot is always the
			// decimal separator.
			chipCompare.Result = Convert.ToDouble(data[0], CultureInfo.InvariantCulture);

			ObjectClusters samples = new ObjectClusters();
			samples.Clusters = new List<PartCluster>();
			// Reading starts at index 2; the second line is read but never parsed.
			for (int i = 2, n2 = data.Count; i < n2; i++)
			{
				string samp = data[i];
				PartCluster sample = this.ReadPartCluster(samp);
				samples.Clusters.Add(sample);
			}

			// Both the file name without extension and the camera folder name must parse as a
			// Guid, or the constructor throws.
			samples.ObjectID = new Guid(Path.GetFileNameWithoutExtension(file));
			chipCompare.TargetID = new Guid(cam);
			chipCompare.Sample = samples;

			objectComparison.Add(chipCompare);
		}
		return objectComparison;
	}

	private PartCluster ReadPartCluster(string value) {
		PartCluster sample = new PartCluster();

		// Fields go in the order Part, Size, X, Y, L, a, b; e.g. "1 0.25 0.4 0.6 52 10.5 -3.2" is
		// a part 1 cluster at (0.4, 0.6).
		string[] spls = value.Split(new char[] {' ', '\t'});
		sample.Part = Convert.ToInt32(spls[0], CultureInfo.InvariantCulture);
		sample.Size = Convert.ToDouble(spls[1], CultureInfo.InvariantCulture);
		sample.X = Convert.ToDouble(spls[2], CultureInfo.InvariantCulture);
		sample.Y = Convert.ToDouble(spls[3], CultureInfo.InvariantCulture);
		sample.L = Convert.ToDouble(spls[4], CultureInfo.InvariantCulture);
		sample.a = Convert.ToDouble(spls[5], CultureInfo.InvariantCulture);
		sample.b = Convert.ToDouble(spls[6], CultureInfo.InvariantCulture);
		return sample;
	}
}
