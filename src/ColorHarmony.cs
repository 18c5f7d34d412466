/*
 * Sorts HSV colours into a grid of 36 hue, 10 saturation and 10 value bins, where each bin holds
 * the base-colour ids that cover it, and answers whether two colours share or neighbour base
 * colours. LoadData reads colour names, sample settings and bin lists from a gzip file, plus a
 * grey map of saturation limits. BuildPalette then turns each distinct id set into a bitmask group
 * and precomputes distances between groups. LoadOnce runs the two in that order, once, under
 * SyncRoot, and the comparison methods index the tables they fill. Ids 0, 1, 8 and 14 are treated
 * as neutral and all other ids as chromatic.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;

public static class ColorHarmony
{
	public const int ColorLimit = 256;
	public const byte HueBinCount = 36;
	public const byte SaturationBinCount = 10;
	public const byte ValueBinCount = 10;
	/// <summary>
	/// Indexed [hue 0..359, value 0..99]; each cell holds a saturation ceiling from the grey map,
	/// and after LoadData any cell the map omits holds 0.
	/// </summary>
	public static int?[,] ContrastLimits;
	private static bool isLoaded = false;
	/// <summary>
	/// Indexed [group, channel], with channel 0, 1 and 2 for R, G and B; collects the RGB of each
	/// bin centre so the values can be averaged per group.
	/// </summary>
	private static List<int>[,] groupSamples;
	/// <summary>
	/// Count of base-colour bits that differ between two groups; only pairs of groups found in
	/// adjacent bins get a real value, and every other pair keeps 10000.
	/// </summary>
	private static int[,] groupDistances;
	public static bool IsLoaded
	{
		get
		{
			return isLoaded;
		}
	}
	private static readonly string GreyMapPath = Path.Combine(AppEnvironment.ExecutableDirectory, ColorClassifier.AnalysisFolder, "greymap.bin");
	private static object SyncRoot = new object();
	/// <summary>
	/// Writes the layout LoadData reads: entry count; per entry its name, the literal sample count
	/// 1 and one "capacity tolerance margin" line; then one line per non-empty bin with its centre
	/// and ids.
	/// </summary>
	public static void SaveData()
	{
		using (FileStream fileStream = new FileStream(SavePath, FileMode.Create))
		{
			using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Compress))
			{
				using (StreamWriter sw = new StreamWriter(compressionStream))
				{
					// EntryCount is the highest index, not the count, hence +1.
					sw.WriteLine(EntryCount + 1);
					for (int i = 0; i <= EntryCount; i++)
					{
						sw.WriteLine(ColorNames[i]);
						sw.WriteLine(1);
						for (int j = 0; j < 1; j++)
						{
							sw.Write(string.Format("{0} {1} {2} ", ColorSamples[i][j].Capacity, ColorSamples[i][j].Tolerance, ColorSamples[i][j].Margin));
						}
						sw.WriteLine();
					}
					for (int h = 0; h < HueBinCount; h++)
					{
						for (int s = 0; s < SaturationBinCount; s++)
						{
							for (int v = 0; v < ValueBinCount; v++)
							{
								if (BinColorIds[h, s, v] != null && BinColorIds[h, s, v].Count > 0)
								{
									// Writes the bin centre, so hue bin 3 becomes 35; LoadData
									// divides by 10 to get 3 back.
									sw.Write(string.Format("{0} {1} {2}", h * 10 + 5, s * 10 + 5, v * 10 + 5));
									foreach (int c in BinColorIds[h, s, v])
									{
										sw.Write(" {0}", c);
									}
									sw.WriteLine();
								}
							}
						}
					}
					sw.Flush();
					sw.Close();
				}
			}
		}
	}
	/// <summary>
	/// Hue is in degrees and sat and value are fractions scaled to percent and truncated; 360 and
	/// 100 are pulled down by one to stay inside the grid, e.g. sat 1.0 → 100 → 99 → bin 9.
	/// </summary>
	public static bool HasNeutralBin(double hue, double sat, double value)
	{
		int h = (int)hue;
		int s = (int)(sat * 100.0);
		int v = (int)(value * 100.0);
		if (h == 360)
		{
			h--;
		}
		if (s == 100)
		{
			s--;
		}
		if (v == 100)
		{
			v--;
		}
		return HasNeutralBin(h, s, v);
	}
	/// <summary>
	/// True when the bin's list holds any neutral id; a bin with no list counts as empty.
	/// </summary>
	public static bool HasNeutralBin(int h, int s, int v)
	{
		foreach (int color_id in BinColorIds[h / 10, s / 10, v / 10] ?? new List<int>())
		{
			if ((color_id <= 1) || (color_id == 8) || (color_id == 14))
			{
				return true;
			}
		}
		return false;
	}
	public static bool IsWithinContrastLimit(double hue, double sat, double value)
	{
		int h = (int)hue;
		int s = (int)(sat * 100.0);
		int v = (int)(value * 100.0);
		if (h == 360)
		{
			h--;
		}
		if (s == 100)
		{
			s--;
		}
		if (v == 100)
		{
			v--;
		}
		return IsWithinContrastLimit(h, s, v);
	}
	/// <summary>
	/// Dark colours with v below 9 always pass. Otherwise h and v snap to the grid of 10 on which
	/// ContrastLimits was written.
	/// </summary>
	public static bool IsWithinContrastLimit(int h, int s, int v)
	{
		if (v < 9)
		{
			return true;
		}
		// Rounds to the nearest multiple of 10, with halves going down: 45 → 40 and 47 → 50. Hues
		// above 350 always round down, so 356 → 350 and never to the out-of-range 360.
		if (h % 10 <= 5 || h > 350)
		{
			h = h - (h % 10);
		}
		else
		{
			h = h + (10 - (h % 10));
		}
		// Same rounding for value; 96 → 90, which keeps the index below 100.
		if (v % 10 <= 5 || v > 90)
		{
			v = v - (v % 10);
		}
		else
		{
			v = v + (10 - (v % 10));
		}
		// Passes only when s is below the ceiling; a cell the grey map left at 0 rejects every s
		// of 0 or more.
		int s_max = ContrastLimits[h, v] ?? 0;
		return (s >= s_max) ? false : (ContrastLimits[h, v] != null);
	}
	/// <summary>
	/// The counterpart of HasNeutralBin: true when the bin holds any id outside 0, 1, 8 and 14.
	/// </summary>
	public static bool HasChromaticBin(int h, int s, int v)
	{
		foreach (int color_id in BinColorIds[h / 10, s / 10, v / 10] ?? new List<int>())
		{
			if ((color_id > 1) && (color_id != 8) && (color_id != 14))
			{
				return true;
			}
		}
		return false;
	}
	private static readonly string SavePath = Path.Combine(AppEnvironment.ExecutableDirectory, ColorClassifier.AnalysisFolder, "BaseColorsHSV.bin");
	private static readonly string LoadPath = Path.Combine(AppEnvironment.ExecutableDirectory, ColorClassifier.AnalysisFolder, "BaseColorsHSV.bin");
	/// <summary>
	/// Replaces EntryCount, ColorNames and ColorSamples and writes the listed bins into
	/// BinColorIds. After that, ContrastLimits is rebuilt from the grey map.
	/// </summary>
	public static void LoadData()
	{
		using (FileStream fileStream = new FileStream(LoadPath, FileMode.Open))
		{
			using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
			{
				StreamReader sr = new StreamReader(compressionStream);
				ColorNames = new string[265];
				ColorSamples = new List<SensitivitySettings>[ColorLimit];
				char[] splitter = { ' ' };
				EntryCount = int.Parse(sr.ReadLine());
				// The file stores a count; EntryCount keeps the last index, so the loops run to
				// <=.
				EntryCount -= 1;
				for (int i = 0; i <= EntryCount; i++)
				{
					ColorNames[i] = sr.ReadLine();
					ColorSamples[i] = new List<SensitivitySettings>();
					int n = int.Parse(sr.ReadLine());
					// Reads one settings line per entry, matching the single line SaveData writes.
					string[] st = sr.ReadLine().Split(splitter);
					ColorSamples[i].Add(new SensitivitySettings(int.Parse(st[0]), int.Parse(st[1]), int.Parse(st[2])));
				}
				while (!sr.EndOfStream)
				{
					string[] parts = sr.ReadLine().Split(splitter);
					// Stored centres divided by 10 give bin indices, e.g. 35 → 3.
					int x = int.Parse(parts[0]) / 10, y = int.Parse(parts[1]) / 10, z = int.Parse(parts[2]) / 10;
					BinColorIds[x, y, z] = new List<int>();
					for (int i = 3; i < parts.Length; i++)
					{
						int id = int.Parse(parts[i]);
						BinColorIds[x, y, z].Add(id);
						// Each bin is also added as a sample to every id it lists, at the bin
						// centre.
						ColorSamples[id].Add(new SensitivitySettings(x * 10 + 5, y * 10 + 5, z * 10 + 5));
					}
				}
			}
		}
		ContrastLimits = new int?[360, 100];
		for (int i = 0; i < 360; i++)
		{
			for (int j = 0; j < 100; j++)
			{
				// Preset to 0, so cells the grey map does not mention read as a 0 limit rather
				// than null.
				ContrastLimits[i, j] = 0;
			}
		}
		using (FileStream fileStream = new FileStream(GreyMapPath, FileMode.Open))
		{
			using (GZipStream compressionStream = new GZipStream(fileStream, CompressionMode.Decompress))
			{
				using (StreamReader sr = new StreamReader(compressionStream))
				{
					while (!sr.EndOfStream)
					{
						// Each grey-map line is "hue value limit".
						string[] parts = sr.ReadLine().Split(' ');
						int x = int.Parse(parts[0]), y = int.Parse(parts[1]);
						ContrastLimits[x, y] = int.Parse(parts[2]);
					}
				}
			}
		}

	}

	/// <summary>
	/// Monitor locks are reentrant, so the second lock taken inside LoadOnce does not block this
	/// thread.
	/// </summary>
	public static void EnsureLoaded()
	{
		lock (SyncRoot)
		{
			LoadOnce();
		}
	}
	/// <summary>
	/// If LoadData throws, isLoaded stays false and a later call tries again. If BuildPalette
	/// throws, isLoaded is already true and no retry happens.
	/// </summary>
	public static void LoadOnce()
	{
		lock (SyncRoot)
		{
			if (isLoaded == false)
			{
				try
				{
					LoadData();
					isLoaded = true;

					BuildPalette();
				}
				catch (Exception exc)
				{
					LogHost.LogException(exc, "Не удалось инициализировать сравнение цветов");
				}
			}
		}
	}

	#region new HSV
	#region  esp methods

	/// <summary>
	/// True when any neutral bit (0, 1, 8 or 14) is set in a group mask.
	/// </summary>
	static bool IsNeutralMask(int i)
	{
		return (i & (1 << 0)) != 0
			|| (i & (1 << 1)) != 0
			|| (i & (1 << 8)) != 0
			|| (i & (1 << 14)) != 0;
	}

	/// <summary>
	/// Gives each distinct set of ids one group id, records each bin's group, averages a display
	/// colour per group and fills groupDistances for neighbouring bins. It uses the state left by
	/// LoadData.
	/// </summary>
	public static void BuildPalette()
	{

		for (int i = 0; i < HueBinCount; ++i)
			for (int j = 0; j < SaturationBinCount; ++j)
				for (int k = 0; k < ValueBinCount; ++k)
				{
					if (BinColorIds[i, j, k] != null)
					{
						int mask = 0;
						int ID = 31;
						for (int l = 0; l < BinColorIds[i, j, k].Count; ++l)
							mask |= (1 << BinColorIds[i, j, k][l]);
						if (!maskGroupIds.ContainsKey(mask))
						{
							// An unseen mask takes the next group id, and maskNames keeps the
							// space-joined names of its ids.
							ID = groupCount++;
							maskGroupIds.Add(mask, ID);
							groupMasks[ID] = mask;
							string c_name = "";
							for (int l = 0; l < EntryCount; ++l)
								if ((mask & (1 << l)) != 0)
									c_name += ColorNames[l] + " ";
							maskNames.Add(mask, c_name);
						}
						else
						{
							maskGroupIds.TryGetValue(mask, out ID);
						}
						// Bins with no list are skipped and keep the default group 0.
						binGroups[i, j, k] = ID;
					}
				}
		groupSamples = new List<int>[groupCount, 3];
		for (int i = 0; i < groupCount; ++i)
		{
			groupSamples[i, 0] = new List<int>();
			groupSamples[i, 1] = new List<int>();
			groupSamples[i, 2] = new List<int>();
		}

		for (int i = 0; i < HueBinCount; ++i)
			for (int j = 0; j < SaturationBinCount; ++j)
				for (int k = 0; k < ValueBinCount; ++k)
				{
					int id = binGroups[i, j, k];
					byte r = 0, g = 0, b = 0;
					// Every bin centre is converted to RGB and added to its group's samples,
					// including bins with no list, which go to group 0.
					ColorConverter.HsvToRgb((double)(10 * i + 5), (10.0 * j + 5.0) / 100.0,
						(10.0 * k + 5.0) / 100.0, ref r, ref g, ref b);
					groupSamples[id, 0].Add((int)r);
					groupSamples[id, 1].Add((int)g);
					groupSamples[id, 2].Add((int)b);
				}
		for (int i = 0; i < groupCount; ++i)
		{
			int r = 0, g = 0, b = 0;
			for (int j = 0; j < groupSamples[i, 0].Count; ++j)
			{
				r += groupSamples[i, 0][j];
				g += groupSamples[i, 1][j];
				b += groupSamples[i, 2][j];
			}
			// Each group came from at least one bin, so the counts here are above zero.
			r /= groupSamples[i, 0].Count;
			g /= groupSamples[i, 1].Count;
			b /= groupSamples[i, 2].Count;
			groupColors.Add(i, Color.FromArgb(r, g, b));
		}

		groupDistances = new int[groupCount, groupCount];
		int INF = 10000;
		for (int i = 0; i < groupCount; ++i)
			for (int j = 0; j < groupCount; ++j)
				groupDistances[i, j] = INF;
		// Each bin is compared with its 3×3×3 neighbourhood, itself included. Hue wraps around
		// while saturation and value clamp at the edges.
		for (int h = 0; h < HueBinCount; ++h)
			for (int s = 0; s < SaturationBinCount; ++s)
				for (int v = 0; v < ValueBinCount; ++v)
					for (int x = h - 1; x <= h + 1; ++x)
						for (int y = Math.Max(0, s - 1); y <= Math.Min(SaturationBinCount - 1, s + 1); ++y)
							for (int z = Math.Max(0, v - 1); z <= Math.Min(ValueBinCount - 1, v + 1); ++z)
							{
								// Wraps hue, so −1 → 35 and 36 → 0.
								int xx = (x + HueBinCount) % HueBinCount;
								int i = binGroups[h, s, v];
								int j = binGroups[xx, y, z];

								int ii = groupMasks[i];
								int ij = groupMasks[j];
								int r = ii ^ ij;
								int count = 0;
								int cnt = 0;
								// Counts the set bits of the XOR, e.g. masks 0b101 and 0b110 give
								// 0b011, so 2.
								while (r != 0)
								{
									count += r % 2;
									cnt++;
									r /= 2;
								}
								groupDistances[i, j] = count;
							}

	}

	#endregion
	#region esp functions

	/// <summary>
	/// Subtracting eps moves exact boundaries into the lower bin: h 20.0 → 19 → bin 1, and s 1.0 →
	/// 99. A 0 stays 0, because (int)(−0.0001) truncates to 0.
	/// </summary>
	public static bool IsSameBaseColor(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return IsSameBaseColor((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	/// <summary>
	/// Zero only when both bins share a group; the diagonal was set to 0 by each bin's
	/// self-comparison, and distinct masks differ in at least one bit.
	/// </summary>
	public static bool IsSameBaseColor(int h, int s, int v, int hh, int ss, int vv)
	{
		int at = binGroups[h / 10, s / 10, v / 10];
		int to = binGroups[hh / 10, ss / 10, vv / 10];
		return (groupDistances[at, to] == 0);
	}

	public static bool AreSimilarColors(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return AreSimilarColors((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	/// <summary>
	/// Counts the chromatic ids found in only one of the two bins, plus one if just one side has
	/// any neutral id. Similar means at most one difference, e.g. {2,3} against {3} gives 1 and is
	/// true.
	/// </summary>
	public static bool AreSimilarColors(int h, int s, int v, int hh, int ss, int vv)
	{
		int at = binGroups[h / 10, s / 10, v / 10];
		int to = binGroups[hh / 10, ss / 10, vv / 10];

		int atc = groupMasks[at];
		int toc = groupMasks[to];
		bool grayPrafix = IsNeutralMask(atc), grayPrafix2 = IsNeutralMask(toc);

		int mask = atc ^ toc;
		int count = 0;
		int cnt = 0;

		while (mask != 0)
		{
			// Bits 0, 1, 8 and 14 are skipped here; neutral ids are handled by the flag check
			// below.
			if (cnt > 1 && cnt != 8 && cnt != 14)
				count += mask % 2;
			cnt++;
			mask /= 2;
		}
		if (grayPrafix != grayPrafix2)
			count++;
		return (count <= 1);
	}

	public static bool AreNearbyColors(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return AreNearbyColors((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	/// <summary>
	/// True for the same or an adjacent group differing by one id; group pairs never found side by
	/// side keep 10000 and give false.
	/// </summary>
	public static bool AreNearbyColors(int h, int s, int v, int hh, int ss, int vv)
	{
		int at = binGroups[h / 10, s / 10, v / 10];
		int to = binGroups[hh / 10, ss / 10, vv / 10];
		return (groupDistances[at, to] <= 1);
	}

	public static bool AreLinkedColors(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return AreLinkedColors((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	public static bool[] GetBinFlags(double h, double s, double v)
	{
		double eps = 0.0001;
		int h2 = (int)(h - eps), s2 = (int)(s * 100.0 - eps), v2 = (int)(v * 100.0 - eps);
		return GetBinFlags(h2, s2, v2);
	}

	/// <summary>
	/// Returns a flag per id, up to EntryCount, set for each id listed in the bin.
	/// </summary>
	public static bool[] GetBinFlags(int h, int s, int v)
	{
		h /= 10; s /= 10; v /= 10;
		bool[] ret = new bool[EntryCount + 1];
		foreach (int id in BinColorIds[h, s, v] ?? new List<int>())
			ret[id] = true;
		return ret;
	}

	/// <summary>
	/// All neutral ids on each side collapse into one flag; chromatic ids are tallied as shared by
	/// both bins or present in one. The result is true with two or more shared, or at most one
	/// one-sided. For example, {2,3} against {3,4} gives 1 shared and 2 one-sided, so false.
	/// </summary>
	static bool AreLinkedColors(int h, int s, int v, int hh, int ss, int vv)
	{
		h /= 10; s /= 10; v /= 10; hh /= 10; ss /= 10; vv /= 10;
		int[] ids = new int[EntryCount + 1];

		bool w = false, gray = false;
		// A bin with no list throws on foreach; the catch lets the tallies made so far be used.
		try
		{
			foreach (int id in BinColorIds[h, s, v])
			{
				if ((id <= 1) || (id == 8) || (id == 14))
					w = true;
				else
					ids[id]++;
			}
			foreach (int id in BinColorIds[hh, ss, vv])
			{
				if ((id <= 1) || (id == 8) || (id == 14))
					gray = true;
				else
					ids[id]++;
			}
		}
		catch (Exception)
		{
		}
		int with_two_copies = 0;
		int with_one_copy = 0;
		for (int i = 2; i <= EntryCount; i++)
		{
			if (i == 8 || i == 14)
				continue;
			if (ids[i] == 2)
			{
				with_two_copies++;
			}
			else if (ids[i] == 1)
			{
				with_one_copy++;
			}
		}
		// Neutral on both sides counts as one more shared id.
		if (w & gray)
			with_two_copies++;
		// Neutral on only one side counts as one one-sided id.
		if (w != gray)
			with_one_copy++;
		if (with_two_copies >= 2 || with_one_copy <= 1)
			return true;
		return false;
	}

	public static bool HasSharedHueGroup(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return HasSharedHueGroup((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	public static bool HasSharedBin(double h, double s, double v, double hh, double ss, double vv)
	{
		double eps = 0.0001;
		return HasSharedBin((int)(h - eps), (int)(s * 100.0 - eps), (int)(v * 100.0 - eps),
			(int)(hh - eps), (int)(ss * 100.0 - eps), (int)(vv * 100.0 - eps));
	}

	/// <summary>
	/// True when the bins share any chromatic id, or when both contain some neutral id, even if the
	/// neutral ids differ.
	/// </summary>
	private static bool HasSharedHueGroup(int h, int s, int v, int hh, int ss, int vv)
	{
		h /= 10; s /= 10; v /= 10; hh /= 10; ss /= 10; vv /= 10;
		int[] ids = new int[EntryCount + 1];
		bool w = false, gray = false;
		foreach (int id in BinColorIds[h, s, v] ?? new List<int>())
		{
			if ((id <= 1) || (id == 8) || (id == 14))
				w = true;
			else
				ids[id]++;
		}
		foreach (int id in BinColorIds[hh, ss, vv] ?? new List<int>())
		{
			if ((id <= 1) || (id == 8) || (id == 14))
				gray = true;
			else
				ids[id]++;
		}
		int with_two_copies = 0;
		for (int i = 2; i <= EntryCount; i++)
		{
			if (i == 8 || i == 14)
				continue;
			if (ids[i] == 2)
				with_two_copies++;
		}
		if (w & gray)
			with_two_copies++;
		return with_two_copies >= 1;
	}

	/// <summary>
	/// True when any id, neutral ones included, is listed in both bins; here neutral ids are not
	/// merged.
	/// </summary>
	private static bool HasSharedBin(int h, int s, int v, int hh, int ss, int vv)
	{
		h /= 10; s /= 10; v /= 10; hh /= 10; ss /= 10; vv /= 10;
		int[] ids = new int[EntryCount + 1];
		foreach (int id in BinColorIds[h, s, v] ?? new List<int>())
			ids[id]++;
		foreach (int id in BinColorIds[hh, ss, vv] ?? new List<int>())
			ids[id]++;
		for (int i = 0; i <= EntryCount; i++)
			if (ids[i] == 2) return true;
		return false;
	}
	#endregion

	#endregion

	public static int EntryCount = 0;
	public static List<SensitivitySettings>[] ColorSamples = new List<SensitivitySettings>[ColorLimit];
	/// <summary>
	/// Indexed [hue/10, sat%/10, value%/10]; null for bins absent from the loaded file.
	/// </summary>
	public static List<int>[,,] BinColorIds = new List<int>[HueBinCount, SaturationBinCount, ValueBinCount];
	public static string[] ColorNames = new string[256];
	public static int[,] PairScoreMatrix = new int[256, 256];
	public static int[,] PairFlagMatrix = new int[256, 256];
	private static Dictionary<int, int> maskGroupIds = new Dictionary<int, int>();
	/// <summary>
	/// Group id → bitmask of ids, the reverse of maskGroupIds.
	/// </summary>
	private static int[] groupMasks = new int[1000];
	private static Dictionary<int, string> maskNames = new Dictionary<int, string>();
	/// <summary>
	/// Bin → group id from BuildPalette.
	/// </summary>
	private static int[,,] binGroups = new int[HueBinCount, SaturationBinCount, ValueBinCount];
	private static int groupCount = 0;
	private static Dictionary<int, Color> groupColors = new Dictionary<int, Color>();
}
