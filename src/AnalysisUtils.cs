/*
 * Tests single pixels for skin colour, builds and stores motion maps, scores zones against them
 * and picks the zone to report. A motion map is built from normalised rectangles, a whole-frame
 * fill or a text mask, and can be written as bytes and read back; SerializeMotionMap,
 * SerializeMotionObject and DeserializeMotionMap must keep the same field order. ComputeZoneScores
 * turns a map into one timestamped score per zone, and MotionMapDifiner takes those scores and
 * chooses the zone, moving away from one held for more than seven seconds. Byte masks are indexed
 * [column, row], while motion maps are [row, column].
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Gardalor.Analysis;
using System.Drawing;

public static class ExtensionClass
{
	/// <summary>
	/// True for dark pixels whose blue is not far above green or red, or for hue in (20, 40]; for
	/// example (60, 50, 40) has intensity 50 &lt; 80 and B - G = -10 &lt; 15, so it passes.
	/// </summary>
	public static bool IsDarkSkin(Color p)
	{
		double intensity = (p.R + p.G + p.B) / 3.0;
		double hue = RGB2Hue(p);

		return ( (intensity < 80 && (p.B - p.G < 15 || p.B - p.R < 15)) || (hue > 20 && hue <= 40 ) );
	}

	/// <summary>
	/// Works on chromaticity: green's share of R+G+B must lie between two parabolas in red's share,
	/// the pixel must be off the grey point (1/3, 1/3), and hue must be above 240 or at most 20.
	/// For (200, 120, 80): r = 0.5, g = 0.3, bounds 0.266 to 0.393, distance² 0.0298 and hue ≈ 9.6,
	/// so it passes.
	/// </summary>
	public static bool SkinCompareRoute2(Color p)
	{
		double rdivsum = p.R * 1.0 / (p.R + p.G + p.B);
		double gdivsum = p.G * 1.0 / (p.R + p.G + p.B);
		double greyDistanceSquared = Math.Pow((rdivsum - 0.33), 2) + Math.Pow((gdivsum - 0.33), 2);
		double hue = RGB2Hue(p);

		return (gdivsum < UpperGBound(rdivsum) && gdivsum > LowerGBound(rdivsum) && greyDistanceSquared > 0.001 && (hue > 240 || hue <= 20));
	}
	
	private static double UpperGBound(double rdivsum)
	{
	    return (-1.376 * rdivsum * rdivsum + 1.0743 * rdivsum + 0.2);
	}
	
	private static double LowerGBound(double rdivsum)
	{
	    return (-0.776 * rdivsum * rdivsum + 0.5601 * rdivsum + 0.18);
	}

	private static double RGB2Hue(Color p)
	{
		// Acos returns 0..π, and dividing by 2π before multiplying by 360 gives 0..180. The mirror
		// below for B > G moves the result into 180..360.
		double hue = Math.Acos(0.5 * ((2 * p.R - p.G - p.B) / (Math.Sqrt((p.R - p.G) * (p.R - p.G) + (p.R - p.B) * (p.G - p.B)))));
		hue = (hue / (Math.PI * 2)) * 360;

		if (p.B > p.G)
			return 360 - hue;
		else
			return hue;
	}

	/// <summary>
	/// Gives callers with separate channel bytes the same test as SkinCompareRoute2.
	/// </summary>
	public static bool IsSkinRgb(byte r, byte g, byte b)
	{
		// Color.FromArgb with three arguments takes (r, g, b).
		return SkinCompareRoute2(Color.FromArgb(r, g, b));
	}
}

/// <summary>
/// Keeps per-zone timestamps across calls to GetCurrentZone, so one instance must be fed by
/// successive Initialize calls for the same zone list.
/// </summary>
public class MotionMapDifiner
{
    private TimestampedReading[] zoneScores;
    private DateTime[] zoneLastDetect;
    private DateTime[] zoneStart;
    
    /// <summary>
    /// The timestamp arrays are sized from the first call only; later calls just swap in the new
    /// score array, so later arrays should have the same length.
    /// </summary>
    public void Initialize(TimestampedReading[] scores)
    {
        if (zoneLastDetect == null)
            zoneLastDetect = new DateTime[scores.Length];
        
        if (zoneStart == null)
            zoneStart = new DateTime[scores.Length];
        
        zoneScores = scores;
    }
    
    /// <summary>
    /// Returns -1 when no score is above zero; with equal scores, the lowest index wins because the
    /// test is strictly greater.
    /// </summary>
    private int FindMaxZone()
    {
        double maxScore = 0.0;
        int max = -1;
        
        for (int i = 0; i < zoneScores.Length; ++i)
            if (zoneScores[i].Score > maxScore)
            {
                maxScore = zoneScores[i].Score;
                max = i;
            }
        
        return max;
    }
    private int currentZone = -1;
    
    /// <summary>
    /// Stamps the outgoing zone's zoneStart and the incoming zone's zoneLastDetect. zoneLastDetect
    /// is what GetCurrentZone compares against its seven-second limit.
    /// </summary>
    private void SetCurrentZone(int max)
    {
        if (currentZone >= 0)
            zoneStart[currentZone] = DateTime.Now;//когда запомнилось видимое
        
        currentZone = max;
        
        zoneLastDetect[currentZone] = DateTime.Now;
    }
    
    /// <summary>
    /// If the best zone has stayed current for more than 7 s (reading time minus selection time),
    /// its score is cleared and the next best is taken. If nothing else scores, the old zone is
    /// still returned. With no positive scores at all, the last chosen zone is kept, or Guid.Empty
    /// if none was chosen.
    /// </summary>
    public Guid GetCurrentZone()
    {
        int max = FindMaxZone();
        
        if (max >= 0)
        {
            if (max == currentZone)
            {
                // zoneLastDetect is refreshed only when a zone becomes current, so this measures
                // time since the zone was selected.
                if ((zoneScores[max].CapturedAt - zoneLastDetect[max]).TotalSeconds > 7)
                {
                    // Zeroing the score writes into the caller's array, because zoneScores holds that
                    // reference.
                    zoneScores[max].Score = 0.0;
                    
                    max = FindMaxZone();
                    
                    if (max >= 0)
                    {
                        SetCurrentZone(max);
                        return zoneScores[max].SourceId;
                    }
                    
                    // Reached only when every other score is zero, so the current zone is kept
                    // even though its score was just cleared.
                    return zoneScores[currentZone].SourceId;
                }
            }
            
            if (max != currentZone)
                SetCurrentZone(max);
          
            return zoneScores[max].SourceId;
	    }
	    
        // The length check guards against a shorter score array passed to Initialize after a zone
        // was chosen.
        if (currentZone == -1 || currentZone >= zoneScores.Length)
            return Guid.Empty;
        
        return zoneScores[currentZone].SourceId;
    }
}

public static class MotionMapUtils
{
#region MotionMap
	
	/// <summary>
	/// Makes two passes over a space-separated text mask. The first finds the bounding box of
	/// tokens that are non-empty and do not start with '0'; the second fills v, cropped to that
	/// box. Rows "0 0 0", "0 1 1" and "0 1 0" give roi (1, 1, 2, 2) and v[0,0] = v[1,0] = v[0,1] =
	/// 1. If no cell is set, roi is Empty and v is left as passed in.
	/// </summary>
	public static void ReadMaskFile(string path, out Int32Rect roi, ref byte[,] v)
	{
		// Uri accepts only an absolute URI or rooted path here, and OriginalString hands the text
		// back unchanged to the reader.
		Uri uri = new Uri(path);
		int firstHeight = -1,
			lastHeight = -1,
			firstWidth = int.MaxValue,
			lastWidth = int.MinValue;


		using (System.IO.StreamReader reader = new System.IO.StreamReader(uri.OriginalString))
		{
			int index = -1;
			while (!reader.EndOfStream)
			{
				index++;
				string[] hHs = reader.ReadLine().Split(' ');
				for (int i = 0; i < hHs.Length; i++)
				{
					if (hHs[i].Length > 0 && hHs[i][0] != '0')
					{
						if (firstHeight == -1)
							firstHeight = index;

						firstWidth = Math.Min(firstWidth, i);
						lastHeight = index;
						lastWidth = Math.Max(lastWidth, i);
					}
				}
			}

			if (firstHeight == -1)
			{
				roi = Int32Rect.Empty;
				return;
			}

			int width = lastWidth - firstWidth + 1;
			int height = lastHeight - firstHeight + 1;
			v = new byte[width, height];
			reader.BaseStream.Position = 0;
			index = -1;
			// Stops after lastHeight, so rows below the box are never read.
			while (!reader.EndOfStream && ++index <= lastHeight)
			{
				if (index < firstHeight)
				{
					reader.ReadLine();
					continue;
				}

				string[] line = reader.ReadLine().Split(' ');
				// Columns up to lastWidth are read, so every row inside the box needs at least
				// lastWidth + 1 tokens or the indexing throws.
				for (int i = 0; i <= lastWidth; i++)
				{
					if (line[i].Length > 0 && line[i][0] != '0')
					{
						if (i >= firstWidth)
							v[i-firstWidth, index-firstHeight] = 1;
					}
				}
			}

			roi = new Int32Rect(firstWidth, firstHeight, width, height);
		}
	}
	
	/// <summary>
	/// Получает прямоугольную карту движения
	/// </summary>
	/// <returns></returns>
	public static MotionMap CreateFullMap(int width, int height)
	{
		short[,] motionObjectMap = new short[height, width];
		List<MotionObject> MotionObjectsList = new List<MotionObject>();
		MotionObject motionobject = null;
		List<short> X = new List<short>();
		List<short> Y = new List<short>();

		for (short h = 0; h < height; h++)
		{
			for (short w = 0; w < width; w++)
			{
				motionObjectMap[h, w] = 1;
				X.Add(w);
				Y.Add(h);
			}
		}

		motionobject = new MotionObject(X.ToArray(), Y.ToArray(), (short)width, (short)height);
		MotionObjectsList.Add(motionobject);
		return new MotionMap(motionObjectMap, MotionObjectsList);
	}

	/// <summary>
	/// Rectangles are in 0..1 frame coordinates. Each one is grown about its centre by the scale
	/// factors, clipped to the frame and rasterised with ids 1, 2, … in list order; a later rect
	/// overwrites overlapping map cells, but each object's pixel list still holds its whole area.
	/// </summary>
	public static MotionMap CreateMapFromRects(int width, int height, List<Rect> rects, double scaleWidth, double scaleHeight)
	{
		short[,] motionObjectMap = new short[height, width];
		List<MotionObject> MotionObjectsList = new List<MotionObject>();
		MotionObject motionobject = null;
		short objectId = 0;
		foreach (Rect sourceRect in rects)
		{
			Rect rect = sourceRect;
			objectId += 1;
			List<short> X = new List<short>();
			List<short> Y = new List<short>();
			// Rect is a struct, so this Inflate changes only the local copy; Inflate adds the
			// amount on each side, so half the growth goes to each side.
			rect.Inflate(rect.Width * (scaleWidth - 1) / 2, rect.Height * (scaleHeight - 1) / 2);
			// Example: rect (0.2, 0.2, 0.2, 0.2), scale 1.5 and width 100 inflate to 0.15..0.45,
			// giving columns 15 to 44 because the loop end is exclusive.
			short left = (short)(Math.Max(rect.Left, 0) * width);
			short top = (short)(Math.Max(rect.Top, 0) * height);
			short right = (short)(Math.Min(rect.Right, 1) * width);
			short bottom = (short)(Math.Min(rect.Bottom, 1) * height);


			for (short h = top; h < bottom; h++)
			{
				for (short w = left; w < right; w++)
				{
					motionObjectMap[h, w] = objectId;
					X.Add(w);
					Y.Add(h);
				}
			}

			motionobject = new MotionObject(X.ToArray(), Y.ToArray(), (short)width, (short)height);
			MotionObjectsList.Add(motionobject);
		}

		return new MotionMap(motionObjectMap, MotionObjectsList);
	}
	
	/// <summary>
	/// Reads the mask stored next to path, with the extension replaced by "txt": "cam.png" becomes
	/// "cam.txt". Any integer token above zero marks a cell with 1, and all marked cells form a
	/// single object. If the file does not exist, a full map from CreateFullMap is returned
	/// instead.
	/// </summary>
	public static MotionMap LoadMotionMap(string path, int bwidth, int bheight)
	{
	    MotionMap mmResult = null;
	    
	    Uri uri = new Uri(path.Substring(0, path.LastIndexOf('.') + 1) + "txt");
	    
	    // The map is [bheight, bwidth]: height counts the rows and width the columns.
	    short height = (short)bheight;
	    short width = (short)bwidth;
	    short[,] motionObjectMap = new short[height, width];
	    int minheight = height - 1;
	    int minwidth = width -1;
	    int maxheight = 0;
	    int maxwidth = 0;
	    bool fallBack = false;
		int detectedPixels = 0;

	    if(System.IO.File.Exists(uri.OriginalString))
	    using (System.IO.StreamReader reader = new System.IO.StreamReader(uri.OriginalString))
		{
		    char[] delimiters = new char[] { ' ' };
		    // A short row or a non-numeric token ends parsing silently; rows read before it stay
		    // in the map.
		    try
		    {
		        for (int h = 0; !reader.EndOfStream && h < bheight; h++)
		        {
		            string[] hHs = reader.ReadLine().Split(delimiters);
		            for (int w = 0; w < bwidth; w++)
		            {
		                if(Convert.ToInt32(hHs[w])>0)
		                {
							detectedPixels++;
		                    motionObjectMap[h, w] = 1;
		                    minheight = Math.Min(h, minheight);
		                    minwidth = Math.Min(w, minwidth);
		                    maxheight = Math.Max(h, maxheight);
		                    maxwidth = Math.Max(w, maxwidth);
		                }
		            }
	        	}
	        }
	        catch(Exception)
	        {
	        }
        }
	   else
	   {
	       fallBack = true;
	       mmResult =  null;
	   }
		
	   minheight = Math.Max(0, minheight);
	   minwidth = Math.Max(0, minwidth);
	   maxheight = Math.Min(bheight - 1, maxheight);
	    maxwidth = Math.Min(bwidth - 1, maxwidth);
	   
	   if (minheight > 0 )
	        minheight -= 1;
	    if (minwidth > 0)
	        minwidth -= 1;
	    if (maxheight < bheight - 1)
	        maxheight += 1;
	    if (maxwidth < bwidth - 1)
	        maxwidth += 1;
	        
	    
		if(!fallBack)
		{
		    List<MotionObject> MotionObjectsList = new List<MotionObject>();
		    MotionObject motionobject = null;
		    List<short> X = new List<short>();
		    List<short> Y = new List<short>();
		    for (short h = 0; h < height; h++)
		    {
		        for (short w = 0; w < width; w++)
		        {
		            if (motionObjectMap[h, w] == 1)
		            {
		                X.Add(w);
		                Y.Add(h);
		            }
		        }
		    }
		    motionobject = new MotionObject(X.ToArray(), Y.ToArray(), width, height);
		    MotionObjectsList.Add(motionobject);
		
		    mmResult = new MotionMap(motionObjectMap, MotionObjectsList);
		}
		else
		{
		    // Here the mask file is missing, so the whole frame counts as motion.
		    mmResult = CreateFullMap(bwidth,bheight); // фаллбэк, каждый раз пересоздавать MotionMap не очень, но нас предупреждали, что фаллбэк будет редко
		}
		
		return mmResult;
	}

	/// <summary>
	/// Writes one line per row (second index), each value followed by a space. This is the layout
	/// ReadMaskFile reads back.
	/// </summary>
	public static bool SaveByteMask(string path, byte[,] v)
	{
		bool result = true;
		System.IO.StreamWriter writer = new System.IO.StreamWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write));
		try
		{
			for (int h = 0; h < v.GetLength(1); h++)
			{
				for (int w = 0; w < v.GetLength(0); w++)
				{
					writer.Write(v[w, h].ToString() + " ");
				}
				writer.WriteLine();
			}
		}
		finally
		{
			result = false;
			writer.Close();
		}
		return result;
	}

	public static void SaveMotionMapBinary(MotionMap mm, string path)
	{
		System.IO.BinaryWriter writer = new System.IO.BinaryWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write));
        writer.Write(SerializeMotionMap(mm));
        writer.Close();
	}

	/// <summary>
	/// Writes 1 where a map cell equals the given object id and 0 elsewhere. Ids start at 1 in the
	/// builders above.
	/// </summary>
	public static bool SaveObjectMask(string path, MotionMap v, int motionObjecIndex)
	{
		bool result = true;
		System.IO.StreamWriter writer = new System.IO.StreamWriter(new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write));
		try
		{
			for (int h = 0; h < v.Height; h++)
			{
				for (int w = 0; w < v.Width; w++)
				{
					if (v.motionObjectMap[h, w] == motionObjecIndex)
					{
						writer.Write("1 ");
					}
					else
					{
						writer.Write("0 ");
					}
				}
				writer.WriteLine();
			}
		}
		finally
		{
			result = false;
			writer.Close();
		}
		return result;
	}

	/// <summary>
	/// The three extension methods below return arrays parallel to motionObjects, so index i refers
	/// to the same object in each.
	/// </summary>
	public static Rect[] GetObjectRects(this MotionMap mm)
	{
		List<MotionObject> li = mm.motionObjects;
		Rect[] rs = new Rect[li.Count];

		for (int i = 0; i < rs.Length; i++)
		{
			MotionObject curmo = li[i];
			rs[i] = curmo.GetRelativeResponse();
		}

		return rs;
	}

	public static Guid[] GetObjectIds(this MotionMap mm)
	{
		List<MotionObject> li = mm.motionObjects;
		Guid[] rs = new Guid[li.Count];

		for (int i = 0; i < rs.Length; i++)
		{
			rs[i] = li[i].id;
		}

		return rs;
	}
	
	public static string[] GetObjectInfos(this MotionMap mm)
	{
		List<MotionObject> li = mm.motionObjects;
		string[] rs = new string[li.Count];

		for (int i = 0; i < rs.Length; i++)
		{
			rs[i] = li[i].Info;
		}

		return rs;
	}
	
	/// <summary>
	/// Each zone's score is the fraction of its positive map cells that fall inside any motion
	/// object's rect after the rect is scaled to the zone grid. Objects are added separately, so
	/// overlapping objects can push a score above 1.
	/// </summary>
	public static TimestampedReading[] ComputeZoneScores(this MotionMap mm, List<MDZone> lz)
	{
		DateTime Now = DateTime.Now;
		TimestampedReading[] ret = new TimestampedReading[lz.Count];
	    
	    double[] belong = new double[lz.Count];
	    int[] sum = new int[lz.Count];
	    
	    for (int z = 0; z < lz.Count; z++)
	    {
	        //считаем, сколько пикселей в объекте (объектах), чтобы посчитать принадлежности каждого объекта объекту движения
	        for (int i = 0; i < lz[z].MapHeight; i++)
	        {
	            for (int j = 0; j < lz[z].MapWidth; j++)
	            {
	                if (lz[z].Map[i, j] > 0)
	                    sum[z]++;
	            }
	        }
	        
	        // находим коэффициенты
			double wXratio = (double) lz[z].MapWidth / mm.Width;
			double hYratio = (double) lz[z].MapHeight / mm.Height;
	        
	        //теперь считаем принадлежность объекта объекту движения
	        foreach (MotionObject mo in mm.motionObjects)
	        {
	        	Rect r = mo.GetRect();
				// Example: zone map 10×10 on a 100×100 motion map gives ratio 0.1, so rect (0, 0,
				// 50, 50) becomes (0, 0, 5, 5). With 6 of the zone's 20 cells in rows and columns
				// 0..5, the score is 0.3.
				Rect r2 = new Rect(r.Left * wXratio, r.Top * hYratio, r.Width * wXratio, r.Height * hYratio);
				
	            for (int i = 0; i < lz[z].MapHeight; i++)
	            {
	                for (int j = 0; j < lz[z].MapWidth; j++)
	                {
	                	// Bounds are inclusive on both sides. A zone with no positive cells never
	                	// reaches the 1/sum term, so its score stays 0.
	                	if (lz[z].Map[i, j] > 0 && j >= r2.Left && j <= r2.Right && i >= r2.Top && i <= r2.Bottom)
	                        belong[z] += 1.0 / sum[z];
	                        
	                }
	            }
	        }
	    }
		
		for (int z = 0; z < lz.Count; z++)
	    {
	        // All readings share one timestamp and are marked not valid; SourceId carries the zone
	        // id that MotionMapDifiner returns.
	        ret[z].Score = belong[z];
			ret[z].CapturedAt = Now;
			ret[z].IsValid = false;
			ret[z].SourceId = lz[z].ZoneId;
	    }		
	    
		return ret;
	}
	#endregion

	#region Rect

	/// <summary>
	/// Folds each rect after i into rlist[i] when they overlap with positive width. Rects that only
	/// touch, or don't meet, give Empty or zero width and stay apart. j-- re-examines the element
	/// that shifted into slot j after RemoveAt.
	/// </summary>
	public static Rect[] MergeOverlappingRects(Rect[] rects)
	{
		List<Rect> rlist = new List<Rect>(rects);
		for (int i = 0; i < rlist.Count; i++)
		{
			for (int j = i + 1; j < rlist.Count; j++)
			{
				if (Rect.Intersect(rlist[i], rlist[j]).Width > 0)
				{
					Rect merged = rlist[i];
					merged.Union(rlist[j]);
					rlist[i] = merged;
					rlist.RemoveAt(j);
					j--;
				}
			}
		}
		return rlist.ToArray();
	}

	public static bool IsRealtimeSource(this MotionMap mm)
	{
		return mm.Source == MotionMapSource.Custom;
	}
	#endregion

	#region MotionObject
	/// <summary>
	/// Estimates the object's extent as mean ± 2 standard deviations on each axis. For x values 0,
	/// 2, 4, 6 the mean is 3 and the variance 14 - 9 = 5, so σ ≈ 2.24, giving left ≈ -1.47 and
	/// width ≈ 8.94.
	/// </summary>
	public static Rect GetBoundingRect(this MotionObject mo)
	{
		if (mo.motionX.Length == 0) return Rect.Empty;
		double length = 0;
		double xResult = 0;
		double xResult2 = 0;
		double yResult = 0;
		double yResult2 = 0;
		
		for (int i = 0; i < mo.motionX.Length; i++)
		{
			++length;
			short x = mo.motionX[i];
			short y = mo.motionY[i];
			
			xResult += x;
			yResult += y;

			xResult2 += x * x;
			yResult2 += y * y;
		}

		xResult /= length;
		yResult/= length;

		xResult2 = xResult2 / length - xResult * xResult;
		yResult2 = yResult2 / length - yResult * yResult;

		double trueWidth = 2 * Math.Sqrt(xResult2);
		double trueHeight = 2 * Math.Sqrt(yResult2);

		return new Rect(xResult - trueWidth, yResult - trueHeight, trueWidth*2, trueHeight*2);
	}
	#endregion

	#region BaseMotionMapDilateOperation
	/// <summary>
	/// For each row of a row-major rw×rh map, fills every cell from the leftmost to the rightmost
	/// set pixel; rows with none come out all zero. A row with a single pixel is widened to the
	/// previous row's span on one side: previous span 2..8 and a pixel at 7 give |7-2| = 5, not
	/// less than |7-8| = 1, so l becomes 2 and cells 2..7 are filled. Compiling it needs unsafe
	/// code enabled.
	/// </summary>
	public static unsafe byte[] FillRowSpans(byte[] map, int rw, int rh)
	{
		int pos, l, r, nl, nr;
		byte[] result = new byte[rw * rh];
		fixed (byte* map_ptr = map)
		{
			fixed (byte* result_ptr = result)
			{
				pos = -1;
				nl = rw;
				nr = -1;
				for (int y = 0; y < rh; y++)
				{
					l = rw;
					r = -1;
					for (int x = 0; x < rw; x++)
					{
						pos++;
						if (map_ptr[pos] > 0)
						{
							if (x < l)
							{
								l = x;
							}
							if (x > r)
							{
								r = x;
							}
						}
					}

					if (l == rw && r == -1 && l != rw && r != -1)
					{
						l = nl; 
						r = nr;
					}
					if (l == r)
						if (Math.Abs(l - nl) < Math.Abs(r - nr))
							r = nr;
						else
							l = nl;

					for (int x = 0; x < rw; x++)
					{
						int cell = y * rw + x;
						if (l >= 0 && x >= l && x <= r)
						{
							result_ptr[cell] = 1;
						}
						else
						{
							result_ptr[cell] = 0;
						}
					}
					nl = l; 
					nr = r;
				}
			}
		}
		return result;
	}
	#endregion
	#region Serializing
	/// <summary>
	/// Layout: width, height, every map cell row by row, the object count, then each object's block
	/// from SerializeMotionObject. Returns null for a null map or when an exception is logged.
	/// </summary>
	public static byte[] SerializeMotionMap(MotionMap mm)
	{
		try
		{
			if (mm != null)
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					using (System.IO.BinaryWriter wr = new System.IO.BinaryWriter(ms))
					{
						wr.Write(mm.Width);
						wr.Write(mm.Height);
						//map
						for (int i = 0; i < mm.Height; i++)
						{
							for (int j = 0; j < mm.Width; j++)
							{
								wr.Write(mm.motionObjectMap[i, j]);
							}
						}
						//objects
						wr.Write(mm.MotionObjectsCount);
						foreach (var mo in mm.motionObjects)
						{
							byte[] data = SerializeMotionObject(mo);
							wr.Write(data, 0, data.Length);
						}
					}
					ms.Flush();
					return ms.ToArray();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Ошибка при серилизации MotionMap");
		}
		return null;
	}

    public static MotionMap DeserializeMotionMap(byte[] data)
    {
        try
        {
			// Input of 16 bytes or less is treated as empty and gives null.
			if (data != null  && data.Length > 16)
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream(data))
				{
					using (System.IO.BinaryReader br = new System.IO.BinaryReader(ms))
					{
						// Width and height are read as Int32 and cells as Int16, so the writer's
						// values must have those sizes for the stream to stay aligned.
						int width = br.ReadInt32();
						int height = br.ReadInt32();

						//map
						short[,] map = new short[height, width];
						for (int i = 0; i < height; i++)
						{
							for (int j = 0; j < width; j++)
							{
								map[i, j] = br.ReadInt16();
							}
						}

						List<MotionObject> li = new List<MotionObject>();
						{
							//objects
							int mocount = br.ReadInt32();
							for (int i = 0; i < mocount; i++)
							{
								var w = br.ReadInt16();
								var h = br.ReadInt16();
								var cnt = br.ReadInt32();
								var xse = new short[cnt];
								var yse = new short[cnt];
								for (int j = 0; j < cnt; j++)
								{
									xse[j] = br.ReadInt16();
								}
								for (int j = 0; j < cnt; j++)
								{
									yse[j] = br.ReadInt16();
								}
								var motionObj = new MotionObject(xse, yse, w, h);
								li.Add(motionObj);
							}
						}

						return new MotionMap(map, li);
					}
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Ошибка при десериализации MotionMap");
			return null;
		}

        return null;
    }

	/// <summary>
	/// Writes MapWidth, MapHeight and the pixel count, then all x coordinates followed by all y
	/// coordinates. DeserializeMotionMap reads it back as Int16, Int16, Int32, then cnt shorts
	/// twice.
	/// </summary>
	public static byte[] SerializeMotionObject(MotionObject mo)
	{
		try
		{
			if (mo != null)
			{
				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{
					using (System.IO.BinaryWriter wr = new System.IO.BinaryWriter(ms))
					{
						wr.Write(mo.MapWidth);
						wr.Write(mo.MapHeight);
							
						wr.Write(mo.ObjectPixelsCount);

						for (int i = 0; i < mo.ObjectPixelsCount; i++)
						{
							wr.Write(mo.motionX[i]);
						}
						for (int i = 0; i < mo.ObjectPixelsCount; i++)
						{
							wr.Write(mo.motionY[i]);
						}
					}
					ms.Flush();
					return ms.ToArray();
				}
			}
		}
		catch (Exception e)
		{
			LogHost.LogException(e, "Ошибка при серилизации MotionObject");
		}
		return null;
	}
	#endregion
}

internal class TrackedItem
{
	public MotionMap Map;
	public int Order;

    public readonly Guid TrackerId;
    public System.Windows.Rect Bounds;
    public PlaybackOffset Info;
    
    /// <summary>
    /// Returns and stores the list reference itself, with no copy; it is null until set.
    /// </summary>
    public List<int> Indices
    {
		get
		{
			return _indices;
		}
		set
		{
			_indices = value;
		}
    }
    private List<int> _indices;

	public TrackedItem(System.Windows.Rect rect, Guid n)
	{
		this.TrackerId = n;
		Bounds = rect;
	}
}
