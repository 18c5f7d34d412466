/*
 * Describes a video object by a list of ColorCluster entries and scores how well another object
 * matches it; a lower score means a better match. CompareTo and CompareWithDrawnByUser sort both
 * cluster lists by sy. They then run a backtracking search that assigns each pattern cluster, in
 * order, to a later object cluster that passes a ColorHarmony colour test. A complete assignment
 * is scored by TopDownGetPenalty4DrawnMan from sv consistency of grey clusters, sn differences of
 * matched pairs and the sn of unmatched object clusters. A score of 1000 means no acceptable
 * assignment. The remaining static helpers classify colours and compute RGB, hue and linear
 * distances.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Analysis
{
    [Serializable]
    public class VideoObjectIndex
    {
        public const int maxIntrstPoints = 100;

        public bool IsDrawn;

        public System.Collections.Generic.List<ColorCluster> clusters;


        public enum ColorTypes
        {
            R, G, B, Gray
        }

        /// <summary>
        /// Colours that pass IsColorfull are labelled by their largest channel, with ties going to
        /// R, then G. For example, (200, 200, 50) gives R. All other colours count as Gray.
        /// </summary>
        public static ColorTypes GetColorType(System.Drawing.Color color)
        {
            if (IsColorfull(color.GetBrightness(), color.GetSaturation()))
            {
                if (color.R >= color.G && color.R >= color.B)
                    return ColorTypes.R;
                if (color.G >= color.R && color.G >= color.B)
                    return ColorTypes.G;

                return ColorTypes.B;
            }

            return ColorTypes.Gray;
        }

        /// <summary>
        /// Brightness and saturation come from System.Drawing.Color in 0..1; both limits are
        /// inclusive, so a saturation of 0.19 counts as grey.
        /// </summary>
        public static bool IsColorfull(double br, double sat)
        {
            if (sat >= 0.2 && br >= 0.2)
                return true;

            return false;
        }


        /// <summary>
        /// All three conditions must hold. Saturation 0.5 with brightness 0.6 sums to 1.1 and
        /// fails, while brightness 0.65 reaches 1.15 and passes.
        /// </summary>
        public static bool IsSuperColorfull(double br, double sat)
        {
            if (sat >= 0.5 && br >= 0.22 && (br + sat) >= 1.15)
                return true;

            return false;
        }

        

        /// <summary>
        /// Euclidean distance in RGB space, from 0 up to about 441.7 for black against white.
        /// </summary>
        protected static double GetRGBDist(System.Drawing.Color col0, System.Drawing.Color col1)
        {
            return System.Math.Sqrt((col0.R - col1.R) * (col0.R - col1.R) + (col0.G - col1.G) * (col0.G - col1.G) + (col0.B - col1.B) * (col0.B - col1.B));
        }

        /// <summary>
        /// Normalised to 0..1 and saturating at 1. With a threshold of 20, a distance of 10 gives
        /// 0.5. rgbThreshold must be positive: with 0, identical colours give 0/0 = NaN.
        /// </summary>
        protected static double GetColorDist(System.Drawing.Color col0, System.Drawing.Color col1, double rgbThreshold)
        {
            var dist = GetRGBDist(col0, col1);
            if (dist > rgbThreshold)
                return 1;

            return dist / rgbThreshold;
        }

        /// <summary>
        /// Distance on the hue circle, always 0..180; for example, 350 and 10 differ by 340, which
        /// folds to 20.
        /// </summary>
        protected static double GetHueDistBase(double hue1, double hue2)
        {
            var dist = System.Math.Abs(hue1 - hue2);
            if (dist > 180)
                dist = 360 - dist;

            return dist;
        }

        /// <summary>
        /// Both values must lie within min..max, with both ends included.
        /// </summary>
        protected static bool IsInside(double val1, double val2, double min, double max)
        {
            return val1 >= min && val1 <= max && val2 >= min && val2 <= max;
        }

        /// <summary>
        /// Hues are alike if they are less than 30 degrees apart or both fall in one band: 25..75,
        /// 75..155, 155..280, or the wrap band 280..25. Band edges are shared, so 75 belongs to two
        /// bands. Example: 40 and 70 are 30 apart but share 25..75, so the result is true.
        /// </summary>
        protected static bool GetIsHueDistLike(double hue1, double hue2)
        {
            var dist = System.Math.Abs(hue1 - hue2);
            if (dist > 180)
                dist = 360 - dist;

            if (dist < 30)
                return true; 

            return IsInside(hue1, hue2, 25, 75) || IsInside(hue1, hue2, 75, 155) || IsInside(hue1, hue2, 155, 280) || ((hue1 >= 280 || hue1 <= 25) && (hue2 >= 280 || hue2 <= 25));
        }

        /// <summary>
        /// Piecewise linear: 0 below hueThreshold1, rising to 1 at hueThreshold2, then 1. With
        /// limits 10 and 30, a hue distance of 20 gives 0.5.
        /// </summary>
        protected static double GetHueDist(double hue1, double hue2, double hueThreshold1, double hueThreshold2)
        {
            var dist = GetHueDistBase(hue1, hue2);

            if (dist < hueThreshold1)
                return 0;

            if (dist < hueThreshold2)
                return (dist - hueThreshold1) / (hueThreshold2 - hueThreshold1);

            return 1;
        }

        /// <summary>
        /// Static and mutable, so a change applies to every caller in the process.
        /// </summary>
        public static double HueThreshold = 30;
        public static double RgbThreshold = 20;
        public static double RgbThresholdForHue = 40; 

        protected static double GetLinearDistance(double value, double begLineValue, double endLineValue, double maxValue)
        {
            double ret = 1;

            if (value >= 0 && value <= maxValue)
            {
                if (value < begLineValue)
                    ret = 0;
                else
                    ret = (value - begLineValue) / (endLineValue - begLineValue);

            }
            else
                ret = 1;
            return ret;
        }

        /// <summary>
        /// The result grows with the sn difference: a difference of 1 gives 1.3/3 ≈ 0.433, and
        /// equal values give 0.
        /// </summary>
        public static double GeomCompatibility(double sna, double snb, double srada, double sradb, double sxa, double sya, double sxb, double syb)
        {
            return System.Math.Pow(System.Math.Abs(sna - snb), 1.6) * 1.3 / 3;
        }

        public static double GeomCompatibility(VideoObjectIndex idxA, ColorCluster a, VideoObjectIndex idxB, ColorCluster b)
        {
            return GeomCompatibility(a.sn, b.sn, a.srad, b.srad, a.sx, a.sy, b.sx, b.sy);
        }

        public static double K_OneCl_Threshold = 0.6;


        /// <summary>
        /// Starts with an empty cluster list, never null.
        /// </summary>
        public VideoObjectIndex()
        {
            clusters = new List<ColorCluster>();
        }


        /// <summary>
        /// This instance is the object searched and patternObj supplies the pattern clusters; the
        /// result is 1000 when no assignment succeeds.
        /// </summary>
        public double CompareTo(VideoObjectIndex patternObj)
        {
            return TopDownSearch4Pattern(this, patternObj);
            
        }


        /// <summary>
        /// Checks that the sv step between consecutive grey clusters is alike in pattern and
        /// object. Steps 0.03 and 0.05 pass and 0.03 and 0.08 fail. Opposite signs fail unless the
        /// first step is under 0.06. Two steps above 0.12 pass, such as 0.2 and 0.15.
        /// </summary>
        private static bool ValidDiff(double vala, double prevvala, double valb, double prevvalb)
        {
            if(System.Math.Abs(vala - prevvala) < 0.06)
                return System.Math.Abs(valb - prevvalb) < 0.06;

            if((vala - prevvala) * (valb - prevvalb) < 0)//different directions
                return false;

            if(System.Math.Abs(vala - prevvala) < 0.12)
                return System.Math.Abs(valb - prevvalb) < 0.12;
            
            return System.Math.Abs(valb - prevvalb) > 0.12;
        }

        /// <summary>
        /// Pattern clusters are sorted by sn, and those with sn below 0.2 are dropped while more
        /// than two remain. For example, sn values 0.1, 0.15 and 0.5 lose only 0.1, so two clusters
        /// are kept.
        /// </summary>
        private double TopDownSearch4Pattern(VideoObjectIndex obj, VideoObjectIndex pattern)
        {
            var olist = pattern.clusters.OrderBy(c => c.sn).ToList();
            while (olist.Count > 2)
            {
                if (olist[0].sn < 0.2)
                    olist.RemoveAt(0);
                else
                    break;
            }

            olist = olist.OrderBy(c => c.sy).ToList();

            int countx = olist.Count;

            var patternClusters = obj.clusters.OrderBy(c => c.sy).ToList();
            int countj = patternClusters.Count;

            int[] map = new int[countx];
            for (int i = 0; i < map.Length; i++)
                map[i] = -1;

            // Requires a non-empty pattern that has no more clusters than the object; otherwise
            // the result is 1000.
            if (countx <= countj && countx*countj > 0)
                return TopDownPerebor4Pattern(0, 0, olist, patternClusters, map);

            return 1000;
        }

        public double CompareWithDrawnByUser(VideoObjectIndex patternObj)
        {
            return MatchTest4DrawnMan(this, patternObj);
        }

        private double MatchTest4DrawnMan(VideoObjectIndex obj, VideoObjectIndex pattern)
        {
            return TopDownSearch4DrawnMan(pattern, obj);
        }

        /// <summary>
        /// Unlike TopDownSearch4Pattern, this keeps every pattern cluster and accepts an empty
        /// pattern. With no pattern clusters, the score is the sum of sn² · 1.44 over all object
        /// clusters.
        /// </summary>
        public static double TopDownSearch4DrawnMan(VideoObjectIndex pattern, VideoObjectIndex obj)
        {
            var olist = pattern.clusters.OrderBy(c => c.sy).ToList();
            var patternClusters = obj.clusters.OrderBy(c => c.sy).ToList();

            int[] map = new int[pattern.clusters.Count];
            for (int i = 0; i < map.Length; i++)
                map[i] = -1;

            if (pattern.clusters.Count <= obj.clusters.Count)
                return TopDownPerebor4DrawnMan(0, 0, olist, patternClusters, map);

            return 1000;
        }

        /// <summary>
        /// The first pass rejects with 1000 if any grey pattern cluster differs from its mapped
        /// cluster by more than 0.4 in sv, or if its step from the previous grey pair fails
        /// ValidDiff; -1 marks that no previous pair exists yet. The second pass adds
        /// GeomCompatibility for each mapped pair and sn² · 1.44 for each unmapped object cluster,
        /// so an unmatched cluster with sn 0.5 adds 0.36.
        /// </summary>
        private static double TopDownGetPenalty4DrawnMan(System.Collections.Generic.List<ColorCluster> patternClusters, System.Collections.Generic.List<ColorCluster> objClusters, int[] map)
        {

            if (patternClusters.Count > 0)
            {
                int k;
                double prevVala, prevValb;

                prevVala = -1;
                prevValb = -1;
                for (k = 0; k < patternClusters.Count; k++)
                {
                    if (patternClusters[k].isgrey)
                    {
                        var vala = patternClusters[k].sv;
                        var valb = objClusters[map[k]].sv;

                        if(System.Math.Abs(vala - valb) > 0.4)
                            return 1000;

                        if(prevVala >= 0 && !ValidDiff(vala, prevVala, valb, prevValb))
                            return 1000;

                        prevVala = vala;
                        prevValb = valb;
                    }
                }
            }

            double ret = 0;

            bool[] isused = new bool[objClusters.Count];

            for (int i = 0; i < patternClusters.Count; i++)
            {
                // Every map entry below patternClusters.Count was set on the current search path.
                // Mapped object indices strictly increase, so no object cluster is used twice.
                isused[map[i]] = true;
                ret += GeomCompatibility(patternClusters[i].sn, objClusters[map[i]].sn, patternClusters[i].srad, objClusters[map[i]].srad, patternClusters[i].sx, patternClusters[i].sy, objClusters[map[i]].sx, objClusters[map[i]].sy);
            }

            for (int i = 0; i < objClusters.Count; i++)
                if (!isused[i])
                {
                    ret += System.Math.Pow(objClusters[i].sn, 2) * 1.44;
                }
            

            return ret;
        }

        /// <summary>
        /// Depth-first search over order-preserving assignments. It first tries leaving object
        /// cluster indObj unmatched, and only keeps that result if it is below 0.1. Otherwise it
        /// matches pattern cluster indPattern to indObj when AreSimilarColors accepts the pair. If
        /// that pair fails, the result is 1000, even when the skip branch scored between 0.1 and
        /// 1000.
        /// </summary>
        private static double TopDownPerebor4DrawnMan(int indPattern, int indObj, System.Collections.Generic.List<ColorCluster> patternClusters,
            System.Collections.Generic.List<ColorCluster> objClusters, int[] map)
        {
            if (indPattern >= map.Length)
                return TopDownGetPenalty4DrawnMan(patternClusters, objClusters, map);

            // A cluster is skipped only if enough object clusters remain for the rest of the
            // pattern. With 5 object and 3 pattern clusters, indObj 2 at indPattern 0 gives 5 - 2
            // - 1 = 2 < 3, so a match is forced; this keeps indObj in range.
            if (objClusters.Count - indObj - 1 >= patternClusters.Count - indPattern)
            {
                var res = TopDownPerebor4DrawnMan(indPattern, indObj + 1, patternClusters, objClusters, map);
                if (res < 0.1) return res;
            }

            if (ColorHarmony.AreSimilarColors(patternClusters[indPattern].sh, patternClusters[indPattern].ss, patternClusters[indPattern].sv,
                    objClusters[indObj].sh, objClusters[indObj].ss, objClusters[indObj].sv))
            {
                map[indPattern] = indObj;
                return TopDownPerebor4DrawnMan(indPattern + 1, indObj + 1, patternClusters, objClusters, map);
            }

            return 1000;
        }

        /// <summary>
        /// Same search as TopDownPerebor4DrawnMan, but pairs are tested with AreNearbyColors; the
        /// scoring function is the same.
        /// </summary>
        private static double TopDownPerebor4Pattern(int indPattern, int indObj, System.Collections.Generic.List<ColorCluster> patternClusters,
            System.Collections.Generic.List<ColorCluster> objClusters, int[] map)
        {
            if (indPattern >= map.Length)
                return TopDownGetPenalty4DrawnMan(patternClusters, objClusters, map);

            if (objClusters.Count - indObj - 1 >= patternClusters.Count - indPattern)
            {
                var res = TopDownPerebor4Pattern(indPattern, indObj + 1, patternClusters, objClusters, map);
                if (res < 0.1) return res;
            }

            if (ColorHarmony.AreNearbyColors(patternClusters[indPattern].sh, patternClusters[indPattern].ss, patternClusters[indPattern].sv,
                    objClusters[indObj].sh, objClusters[indObj].ss, objClusters[indObj].sv))
            {
                map[indPattern] = indObj;
                return TopDownPerebor4Pattern(indPattern + 1, indObj + 1, patternClusters, objClusters, map);
            }

            return 1000;
        }





    }
}
