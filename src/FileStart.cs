using System;
using System.Collections.Generic;
using System.IO;

public static class KMedoidsClustering {
    /// <summary>
    /// Runs k-medoids over a precomputed distance matrix, where samples[a, b] is the distance
    /// between samples a and b. The clusters array holds the sample index used as medoid for each
    /// cluster and is updated in place; -1 marks a cluster with no medoid. avoidClusterSize0 is how
    /// many of the smallest clusters to discard after the loop. Returns the largest
    /// sample-to-medoid distance in the last assignment pass, or a penalty value when the smallest
    /// surviving cluster has fewer than 2 members.
    /// </summary>
    private static double Exec(Int32 samplesCount, Int32 clustersCount, double[,] samples, ref int[] clusters, int iterations, byte avoidClusterSize0 = 0) {
        // Member lists are reused across iterations. They are cleared only when another iteration
        // follows, so after the loop they still hold the final assignment that the discard pass
        // relies on.
        List<int>[] clusterPoints = new List<int>[clustersCount];
        for (int i=0; i<clustersCount; i++) {
            clusterPoints[i] = new List<int>();
        }
        double maxDistance = 0;
        // minSize and minSizeIndex record the smallest cluster of the latest pass. After the loop,
        // minSizeIndex is the first cluster to discard.
        double minSize = samplesCount;
        int minSizeIndex = 0;
        for (int iter = 0; iter < iterations; iter++) {
            // Reset on every iteration so the returned distance reflects only the latest
            // assignment.
            maxDistance = 0;
            for (int sampleInd = 0; sampleInd < samplesCount; sampleInd++) {
                //Нахожу ближайший кластер
                int closestClusterInd = 0;
                // The search starts from cluster 0 without checking it for -1, so cluster 0 is
                // expected to keep a valid medoid. Later clusters marked -1 are skipped. Ties keep
                // the lower cluster index because the comparison is strict.
                double closestClusterDist = samples[sampleInd, clusters[0]];
                for (int cli = 1; cli < clustersCount; cli++) {
                    int clustCenterInd = clusters[cli];
                    if (clustCenterInd != -1 && samples[sampleInd, clustCenterInd] < closestClusterDist) {
                        closestClusterDist = samples[sampleInd, clustCenterInd];
                        closestClusterInd = cli;
                    }
                }
                clusterPoints[closestClusterInd].Add(sampleInd);
                if (closestClusterDist > maxDistance) {
                    maxDistance = closestClusterDist;
                }
            }
            //Выбираю центры кластеров
            minSize = samplesCount;
            bool clusterChanged = false;
            for (int i=0; i<clustersCount; i++) {
                // Strict less-than keeps the first of equally small clusters. For example, sizes
                // {3, 1, 1} give minSizeIndex 1.
                if (clusterPoints[i].Count < minSize) {
                    minSize = clusterPoints[i].Count;
                    minSizeIndex = i;
                }
                // The first member's summed distance is expected to beat this starting bound. The
                // new medoid is the member whose total distance to every member of the same
                // cluster, itself included, is lowest.
                double minMDistance = (DATAmSuspect._maxKMeansCentroidsCount) * samplesCount * samplesCount + 1;
                int bestCenter = -1; //-1: не трогать
                for (int c = 0; c < clusterPoints[i].Count; c++) {
                    double metric = 0;
                    for (int p = 0; p < clusterPoints[i].Count; p++) {
                        metric += samples[clusterPoints[i][c], clusterPoints[i][p]];
                    }
                    if (metric < minMDistance) {
                        bestCenter = clusterPoints[i][c];
                        minMDistance = metric;
                    }
                }
                // An empty cluster leaves bestCenter at -1, so its slot becomes -1 and is skipped
                // in later assignment passes. That change also counts as a move and keeps the loop
                // running.
                if (bestCenter != clusters[i]) {
                    clusters[i] = bestCenter;
                    clusterChanged = true;
                }
            }
            // Stop once no centre moved or on the last iteration; clusterPoints is not cleared on
            // this path, so the size pass below sees the final membership.
            if (!clusterChanged || iter == iterations - 1) {
                break;
            }
            for (int i=0; i<clustersCount; i++) {
                clusterPoints[i].Clear();
            }
        }
        // Each round marks the current smallest cluster with -1, then searches the remaining slots
        // for the next smallest. Samples are not reassigned: the sizes come from the final
        // assignment. Afterwards minSize is the size of the smallest cluster still in use, or
        // stays samplesCount if no slot qualified. The test clusters[i] > 0 also leaves out any
        // slot whose medoid is sample 0.
        if (avoidClusterSize0 > 0) {
            for (byte add = 0; add < avoidClusterSize0; add++) {
                // Stops early once a search has found no candidate slot.
                if (minSizeIndex == -1) break;
                clusters[minSizeIndex] = -1;
                minSize = samplesCount;
                minSizeIndex = -1;
                for (int i = 0; i < clustersCount; i++) {
                    if (clusters[i] > 0 && clusterPoints[i].Count < minSize) {
                        minSize = clusterPoints[i].Count;
                        minSizeIndex = i;
                    }
                }
            }
        }
        // Example: with 10 samples and a smallest cluster of 1 member, the result is
        // DATAmSuspect._maxKMeansCentroidsCount * 10 instead of maxDistance.
        if (minSize < 2) {
            return DATAmSuspect._maxKMeansCentroidsCount * samplesCount;
        }
        return maxDistance;
    }

    /// <summary>
    /// Allocates the medoid array, seeds it with distinct random samples and runs Exec without
    /// discarding any cluster. Random is created on each call with default seeding, so repeated
    /// calls can give different clusterings.
    /// </summary>
    public static double Cluster (Int32 samplesCount, Int32 clustersCount, double[,] samples, out int[] clusters, int iterations = 100) {
        clusters = new Int32[clustersCount];
        // Example: 3 samples and 5 clusters give {0, 1, 2, 0, 0}, where the padding slots repeat
        // sample 0. The method returns 0 without running Exec.
        if (samplesCount <= clustersCount) { //Если сэмплов получилось меньше или столько же сколько заказанных кластеров - сэмпл становится тривиальным кластером - не пытаюсь анализировать
            for (int i=0; i<samplesCount; i++) {
                clusters[i] = i;
            }
            for (int i=samplesCount; i<clustersCount; i++) {
                clusters[i] = 0;
            }
            return 0;
        }
        Random rnd = new Random();
        List<int> available = new List<int>(samplesCount);
        for (int i=0; i<samplesCount; i++) {
            available.Add(i);
        }
        // Removing each pick from available keeps the medoids distinct. This needs samplesCount >
        // clustersCount, which the early return guarantees.
        for (int i = 0; i < clustersCount; i++) {
            int selectedInd = rnd.Next(available.Count);
            clusters[i] = available[selectedInd];
            available.RemoveAt(selectedInd);
        }
        return Exec(samplesCount, clustersCount, samples, ref clusters, iterations);
    }

    /// <summary>
    /// Like Cluster, but it runs Exec with headerSize extra clusters and asks it to discard the
    /// headerSize smallest. Only slots whose medoid index is above 0 are returned, so the result
    /// can be shorter than clustersCount.
    /// </summary>
    public static double ClusterWithSpares(Int32 samplesCount, Int32 clustersCount, double[,] samples, out int[] clusters, byte headerSize, int iterations = 100) {
        // Example: 5 samples, 3 clusters and headerSize 2 give 5 <= 5, so the result is {0, 1, 2}
        // with no clustering. When samplesCount is at most clustersCount, the second loop pads
        // with 0 as in Cluster.
        if (samplesCount <= clustersCount + headerSize) {
            clusters = new Int32[clustersCount];
            for (int i = 0; i < samplesCount && i < clustersCount; i++) {
                clusters[i] = i;
            }
            for (int i = samplesCount; i < clustersCount; i++) {
                clusters[i] = 0;
            }
            return 0;
        }
        int[] trialClusters = new int[clustersCount + headerSize];
        Random rnd = new Random();
        List<int> available = new List<int>(samplesCount);
        for (int i = 0; i < samplesCount; i++) {
            available.Add(i);
        }
        // The first headerSize medoids are chosen greedily as the still-available samples with the
        // largest total distance to all samples. Ties keep the lower index because the comparison
        // is strict.
        for (int i = 0; i < headerSize; i++) {
            int selectedInd = 0;
            double maxDist = 0;
            for (int j = 0; j < samplesCount; j++) {
                if (available.Contains(j)) {
                    double currDist = 0;
                    for (int k = 0; k < samplesCount; k++) {
                        currDist += samples[j, k];
                    }
                    if (currDist > maxDist) {
                        maxDist = currDist;
                        selectedInd = j;
                    }
                }
            }
            trialClusters[i] = selectedInd;
            available.Remove(selectedInd);
        }
        // The remaining clustersCount slots are filled at random from samples not already taken,
        // as in Cluster.
        for (int i = headerSize; i < clustersCount + headerSize; i++) {
            int selectedInd = rnd.Next(available.Count);
            trialClusters[i] = available[selectedInd];
            available.RemoveAt(selectedInd);
        }
        double maxDistance = Exec(samplesCount, clustersCount + headerSize, samples, ref trialClusters, iterations, headerSize);
        List<int> finalClusters = new List<int>();
        // Slots that Exec set to -1, whether emptied or discarded, are dropped here. The > 0 test
        // also drops a medoid equal to sample 0.
        for (int i = 0; i < trialClusters.Length; i++) {
            if (trialClusters[i] > 0) {
                finalClusters.Add(trialClusters[i]);
            }
        }
        clusters = finalClusters.ToArray();
        return maxDistance;
    }
}

/// <summary>
/// Holds a colour in HSB together with its RGB equivalent. The constructor computes the RGB levels
/// once, so later changes to Hue, Saturation or Brightness do not update them.
/// </summary>
public class ColorLimits {
    public byte RedLevel;
    public byte GreenLevel;
    public byte BlueLevel;
    public int Hue;
    public int Saturation;
    public int Brightness;
    public ColorLimits (int hue, int saturation, int brightness) {
        Hue = hue;
        Saturation = saturation;
        Brightness = brightness;
        // Saturation and brightness are taken as percentages and scaled to 0..1, so saturation 50
        // is passed as 0.5. Hue is passed unchanged.
        ColorSpace.HsbToRgb(hue, saturation / 100d, brightness / 100d, out RedLevel, out GreenLevel, out BlueLevel);
    }
}
public class ChannelSettings {
    public bool IsDetectionEnabled;
    public bool IsFaceDetectionActive;
    public Gardalor.Config.FdModes FaceDetectorMode;
    public bool IsArchiveEnabled;
    public bool IsAlarmEnabled;
    public bool IsRecordingEnabled;
    public bool IsMotionEnabled;
    public Gardalor.Config.ChannelArchiveModes ArchiveMode;
    public Gardalor.Config.WeekIntervals ArchiveSheduleWeekIntervals;
    public bool IsScheduleEnabled;
    public double MinDuration;
    public double MaxDuration;
    /// <summary>
    /// Fields marked volatile may be written by one thread and read by another without a lock, with
    /// each read seeing the latest write. The other fields carry no such guarantee.
    /// </summary>
    public volatile bool TechnicalMode = false;
    public bool IsPaused = false;
    public volatile bool IsWorkerRunning = false;
    public volatile bool IsFrameReady = false;
    public volatile bool IsCaptureActive = false;
    public bool IsTrackingEnabled = false;
    public bool IsLoggingEnabled = false;
    public const int DefaultCameraIndex = 1;
    public bool IsNightModeEnabled = false;
    public double Threshold;
    public bool IsSmoothingEnabled = false;
    public bool IsFirstFlagSet = true;
    public bool IsSecondFlagSet = true;
    public bool IsThirdFlagSet = true;
    public double MinScale = 5.0;
    public double MaxScale = 10.0;
    public volatile bool IsCalibrated = true;
    public double MaxArea = 2500.0;
    public int FrameSkip = 1;
    /// <summary>
    /// Starts as an empty list, so the field is not null on a new instance.
    /// </summary>
    public List<Gardalor.Analysis.MDZone> MDZones = new List<Gardalor.Analysis.MDZone>();
}
/// <summary>
/// A record of three numbers and ten flags with a fixed binary form, plus helpers that write lists
/// of records to a byte array or file and read them back.
/// </summary>
public class ColorMap {
    public double Value1;
    public double Value2;
    public double Value3;
    public bool IsFlag1Set;
    public bool IsFlag2Set;
    public bool IsFlag3Set;
    public bool IsFlag4Set;
    public bool IsFlag5Set;
    public bool IsFlag6Set;
    public bool IsFlag7Set;
    public bool IsFlag8Set;
    public bool IsFlag9Set;
    public bool IsFlag10Set;
    /// <summary>
    /// Three doubles at 8 bytes each plus ten booleans at 1 byte each give 24 + 10 = 34. This
    /// matches the order written by WriteTo and read by ReadFrom, and DeserializeList reads each
    /// record in chunks of this size.
    /// </summary>
    private const int SizeInBytes = 34;

    /// <summary>
    /// Two maps count as similar when both have at least one of flags 5 to 10 set in the same
    /// position. The three values and flags 1 to 4 are not compared.
    /// </summary>
    public bool IsSimilarTo (ColorMap other) {
        if ((IsFlag5Set && other.IsFlag5Set) ||
            (IsFlag6Set && other.IsFlag6Set) ||
            (IsFlag7Set && other.IsFlag7Set) ||
            (IsFlag8Set && other.IsFlag8Set) ||
            (IsFlag9Set && other.IsFlag9Set) ||
            (IsFlag10Set && other.IsFlag10Set))
           return true;
        return false;
    }

    /// <summary>
    /// The field order here defines the record layout and must stay identical to the order in
    /// ReadFrom.
    /// </summary>
    public void WriteTo (BinaryWriter writer) {
        writer.Write(Value1);
        writer.Write(Value2);
        writer.Write(Value3);
        writer.Write(IsFlag1Set);
        writer.Write(IsFlag2Set);
        writer.Write(IsFlag3Set);
        writer.Write(IsFlag4Set);
        writer.Write(IsFlag5Set);
        writer.Write(IsFlag6Set);
        writer.Write(IsFlag7Set);
        writer.Write(IsFlag8Set);
        writer.Write(IsFlag9Set);
        writer.Write(IsFlag10Set);
    }
    /// <summary>
    /// The layout is an Int32 count followed by that many records of SizeInBytes each. An empty
    /// list gives an empty array with no count. DeserializeList reads that back as an empty list
    /// after logging an end-of-stream error.
    /// </summary>
    public static byte[] SerializeList (List<ColorMap> maps) {
        if (maps.Count == 0) return new byte[0];
        using (MemoryStream ms = new MemoryStream()) {
            using (BinaryWriter writer = new BinaryWriter(ms)) {
                writer.Write(maps.Count);
                foreach (ColorMap map in maps) {
                    map.WriteTo(writer);
                }
                return ms.ToArray();
            }
        }
    }
    /// <summary>
    /// An empty list writes no bytes at all.
    /// </summary>
    public static void SaveList (List<ColorMap> maps, string fileName) {
        byte[] bytes = SerializeList(maps);
        FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write);
        fs.Write(bytes, 0, bytes.Length);
        fs.Close();
    }
    /// <summary>
    /// Expects one 34-byte record. If the input is shorter, the reader throws, every field is reset
    /// to zero or false, and the error is logged, so a truncated record gives a blank map rather
    /// than a partial one.
    /// </summary>
    public void ReadFrom (byte[] bytes) {
        try {
            using (MemoryStream ms = new MemoryStream(bytes)) {
                using (BinaryReader reader = new BinaryReader(ms)) {
                    Value1 = reader.ReadDouble();
                    Value2 = reader.ReadDouble();
                    Value3 = reader.ReadDouble();
                    IsFlag1Set = reader.ReadBoolean();
                    IsFlag2Set = reader.ReadBoolean();
                    IsFlag3Set = reader.ReadBoolean();
                    IsFlag4Set = reader.ReadBoolean();
                    IsFlag5Set = reader.ReadBoolean();
                    IsFlag6Set = reader.ReadBoolean();
                    IsFlag7Set = reader.ReadBoolean();
                    IsFlag8Set = reader.ReadBoolean();
                    IsFlag9Set = reader.ReadBoolean();
                    IsFlag10Set = reader.ReadBoolean();
                }
            }
        }
        catch (Exception e) {
            Value1 = Value2 = Value3 = 0;
            IsFlag1Set = IsFlag2Set = IsFlag3Set = IsFlag4Set = IsFlag5Set = IsFlag6Set = IsFlag7Set = IsFlag8Set = IsFlag9Set = IsFlag10Set = false;
            SuspectsAnalyser.WriteToLogError(e, "Ошибка при десериализации ColorMap");
        }
    }
    public static List<ColorMap> DeserializeList (byte[] bytes) {
        List<ColorMap> result = new List<ColorMap>();
        try {
            using (MemoryStream ms = new MemoryStream(bytes)) {
                using (BinaryReader reader = new BinaryReader(ms)) {
                    // Records are read in SizeInBytes chunks, and a short last chunk becomes a
                    // blank map through ReadFrom's catch. If reading the count or a chunk throws,
                    // the maps read so far are returned.
                    int counter = reader.ReadInt32();
                    for (int i=0; i<counter; i++) {
                        ColorMap item = new ColorMap();
                        byte[] itemArr = reader.ReadBytes(SizeInBytes);
                        item.ReadFrom(itemArr);
                        result.Add(item);
                    }
                }
            }
        }
        catch (Exception e) {
            SuspectsAnalyser.WriteToLogError(e, "Ошибка при десериализации ColorMapList");
        }
        return result;
    }
    /// <summary>
    /// Tries up to three times, with no wait between attempts, to open and read the file.
    /// FileShare.ReadWrite lets the read go ahead while another handle has the file open for
    /// writing. DeserializeList catches its own errors, so retries follow only failures to open or
    /// read the file. Returns null when all three attempts fail, whereas DeserializeList returns an
    /// empty list.
    /// </summary>
    public static List<ColorMap> LoadList (string fileName) {
        for (int attempt=0; attempt<3; attempt++) {
            try {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, (int)fs.Length);
                    return DeserializeList(bytes);
                }
            }
            catch (Exception e) {
                SuspectsAnalyser.WriteToLogError(e, String.Format("Ошибка при десериализации ColorMapList. Попытка номер - {0}", attempt));
            }
        }
        return null;
    }
}
