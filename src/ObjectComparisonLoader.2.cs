/*
 * Loads stored comparison results from text files in a per-model subdirectory. Each file becomes
 * one ObjectComparison. Its first line is the score, its second line is skipped, and each later
 * line is parsed by GetPartCluster into a cluster of seven numbers. The file name without
 * extension gives the object's Guid, and the subdirectory name gives the target Guid.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Gardalor.Analysis.NeuroTracking;
using System.Globalization;

public class ObjectComparisonLoader
{
    public List<ObjectComparison> LoadComparisons(string dirPath, string partModelID)
    {
        var ret = new List<ObjectComparison>();

        // Reads only files directly inside dirPath/partModelID, and a missing directory makes
        // Directory.GetFiles throw.
        var files = Directory.GetFiles(Path.Combine(dirPath, partModelID));
        foreach (var file in files)
        {
            List<string> list = new List<string>();
            using (var streamReader = File.OpenText(file))
            {
                string line;
                while ((line = streamReader.ReadLine()) != null)
                {
                    list.Add(line);
                }
            }

            var item = new ObjectComparison();
            // Parsing uses the invariant culture, so the decimal separator must be '.' on any
            // system locale. An empty file has no list[0], so this index throws.
            item.Result = Convert.ToDouble(list[0], CultureInfo.InvariantCulture);
            var oSample = new ObjectClusters();
            oSample.Clusters = new List<PartCluster>();
            // Starts at index 2, so the second line is ignored whatever it holds.
            for (int i = 2, end2 = list.Count; i < end2; ++i)
            {
                var strLine = list[i];
                var c = GetPartCluster(strLine);
                oSample.Clusters.Add(c);
            }
            // The file name must be a Guid string, or the Guid constructor throws FormatException.
            // The same applies to partModelID.
            oSample.ObjectID = new Guid(Path.GetFileNameWithoutExtension(file));
            item.TargetID = new Guid(partModelID);
            item.Sample = oSample;
            ret.Add(item);
        }
        return ret;
    }

    private PartCluster GetPartCluster(string line)
    {
        PartCluster ret = new PartCluster();
        // The fields are part, size, X, Y, L, a and b. Each separator is split on individually, so
        // fields must be separated by exactly one space or tab.
        string[] tokens = line.Split(new char[] { ' ', '\t' });
        ret.Part = Convert.ToInt32(tokens[0], CultureInfo.InvariantCulture);
        ret.Size = Convert.ToDouble(tokens[1], CultureInfo.InvariantCulture);
        ret.X = Convert.ToDouble(tokens[2], CultureInfo.InvariantCulture);
        ret.Y = Convert.ToDouble(tokens[3], CultureInfo.InvariantCulture);
        ret.L = Convert.ToDouble(tokens[4], CultureInfo.InvariantCulture);
        ret.a = Convert.ToDouble(tokens[5], CultureInfo.InvariantCulture);
        ret.b = Convert.ToDouble(tokens[6], CultureInfo.InvariantCulture);
        return ret;
    }
}
