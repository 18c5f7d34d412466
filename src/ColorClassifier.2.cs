/*
 * Maps every 24-bit RGB colour to one of a small set of named base colours, and offers several
 * colour distance measures. Each base colour is a group of sample RGB seeds in ColorGroups, with
 * its name in BaseColorNames and the highest group index in LastBaseIndex. EnsureInitialized fills
 * these groups from a compressed file or from hard-coded defaults. It then either reads the full
 * 256×256×256 LabelCube from a second file or builds it by growing every seed's region outward, so
 * each voxel carries the label of a nearby seed. A 16×16×16 CoarseLabelCube feeds
 * BuildDistanceMatrix, which counts label-to-label hops, and WeightedDistance scales squared RGB
 * distance by those hops. The Save methods write the formats the Load methods read, and all tables
 * are static and shared, with SyncRoot guarding initialization and rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;

using System.Drawing.Imaging;
using Gardalor.Analysis;

/// <summary>
/// Every table here is static, so a load, rebuild or default fallback replaces the data seen by
/// every caller at once.
/// </summary>
public static class ColorClassifier
{
    /// <summary>
    /// Number of values per RGB channel and the side length of LabelCube. BuildDistanceMatrix also
    /// uses it as the hop count for labels with no path between them.
    /// </summary>
    public const int ChannelLevels = 256;
    /// <summary>
    /// GridCells and GridLevels bound the first two loops of the coarse label read, while the third
    /// loop uses a literal 16. All three match the 16 sides of CoarseLabelCube, where each cell
    /// covers 16 channel values (value / 16).
    /// </summary>
    public const byte GridCells = 16;
    public const byte GridLevels = 16;
    /// <summary>
    /// Highest valid group index, one less than the number of groups, which is why loops run with
    /// &lt;=. The defaults leave it at 11 for 12 groups. The file stores the count, so saving adds
    /// one and loading subtracts one.
    /// </summary>
    public static int LastBaseIndex = 0;

    /// <summary>
    /// Indexed by label. Each list holds the seed colours of one base colour. Slots above
    /// LastBaseIndex stay null.
    /// </summary>
    public static List<Color>[] ColorGroups = new List<Color>[256];
    /// <summary>
    /// Indexed as [r / 16, g / 16, b / 16]. LoadBaseColors fills it from the file, and
    /// BuildDistanceMatrix and WeightedDistance read it.
    /// </summary>
    public static byte[,,] CoarseLabelCube = new byte[16, 16, 16];
    public static string[] BaseColorNames = new string[256];

    /// <summary>
    /// One label byte per RGB colour, indexed [R, G, B]: 16,777,216 bytes in all.
    /// </summary>
    public static byte[,,] LabelCube = new byte[ChannelLevels, ChannelLevels, ChannelLevels];
    /// <summary>
    /// For labels 0..LastBaseIndex, holds 0 on the diagonal, 1 for labels whose coarse cells touch,
    /// and 256 otherwise.
    /// </summary>
    public static int[,] AdjacencyMatrix = new int[256, 256];
    /// <summary>
    /// Fewest coarse-grid hops between two labels, derived from AdjacencyMatrix. A value of 256
    /// means no path was found.
    /// </summary>
    public static int[,] DistanceMatrix = new int[256, 256];

    /// <summary>
    /// Writes gzip-compressed text. The first line is the group count. Each group then takes three
    /// lines: its name, its sample count, and all its samples as "R G B " triples. Last come the
    /// 4096 coarse labels, space-separated with no final newline. FileMode.Create replaces any
    /// existing file.
    /// </summary>
    public static void SaveBaseColors()
    {
        using (FileStream fileStream = new FileStream(
                         BaseColorsSavePath, FileMode.Create))
        {
            using (GZipStream zipStream = new GZipStream(
                         fileStream, CompressionMode.Compress))
            {
                using (StreamWriter sw = new StreamWriter(
                         zipStream))
                {
                    // The count, not the index, is stored, and LoadBaseColors subtracts one to get
                    // LastBaseIndex back.
                    sw.WriteLine(LastBaseIndex + 1);

                    for (int I = 0; I <= LastBaseIndex; I++)
                    {
                        sw.WriteLine(BaseColorNames[I]);
                        sw.WriteLine(ColorGroups[I].Count);

                        for (int J = 0;
                            J < ColorGroups[I].Count; J++)
                        {
                            // Every triple ends with a space. The reader splits on single spaces
                            // and uses only the first three fields of the line.
                            sw.Write(string.Format(
                                "{0} {1} {2} ",
                                ColorGroups[I][J].R,
                                ColorGroups[I][J].G,
                                ColorGroups[I][J].B));
                        }
                        sw.WriteLine();
                    }

                    // The I, J, K nesting order here must match the load loop, which reads the
                    // values back by a single running index in the same order.
                    for (int I = 0; I < 16; I++)
                    {
                        for (int J = 0; J < 16; J++)
                        {
                            for (int K = 0; K < 16; K++)
                            {
                                sw.Write(string.Format("{0} ", CoarseLabelCube[I, J, K]));
                            }
                        }
                    }
                    // Flush moves the writer's buffered text into the gzip stream. The nested
                    // usings then close the gzip stream before the file, so the compressed trailer
                    // reaches disk.
                    sw.Flush();
                }
            }
        }
    }
    /// <summary>
    /// Writes the whole LabelCube as raw bytes through gzip, with no header or size. Red varies
    /// slowest and blue fastest, which is the order LoadLabelCube reads.
    /// </summary>
    public static void SaveLabelCube()
    {
        using (FileStream fileStream = new FileStream(
                  LabelCubeSavePath, FileMode.Create))
        {
            using (GZipStream zipStream = new GZipStream(
                    fileStream, CompressionMode.Compress))
            {
                
                for (int I = 0; I < ChannelLevels; I++)
                {
                    for (int J = 0; J < ChannelLevels; J++)
                    {
                        for (int K = 0; K < ChannelLevels; K++)
                        {
                            zipStream.WriteByte(LabelCube[I, J, K]);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads the format SaveBaseColors writes. It replaces BaseColorNames and ColorGroups first, so
    /// an exception part way through leaves partly filled tables. InitializeBaseColors catches any
    /// such exception and installs the defaults over them.
    /// </summary>
    public static void LoadBaseColors()
    {
        using (FileStream fileStream = new FileStream(
                 BaseColorsLoadPath, FileMode.Open))
        {
            using (GZipStream zipStream = new GZipStream(
                 fileStream,
                 CompressionMode.Decompress))
            {
                using (StreamReader sr = new StreamReader(zipStream))
                {
                    // Fresh arrays drop any groups left from an earlier load or from the defaults.
                    BaseColorNames = new string[256 + 9];
                    ColorGroups = new List<Color>[256];

                    char[] separator = new char[] { ' ' };
                    // The file holds the group count. The decrement on the next line turns it into
                    // the highest index, so a count of 12 gives LastBaseIndex 11.
                    LastBaseIndex =
                        int.Parse(sr.ReadLine());
                    LastBaseIndex--;

                    for (int I = 0; I <= LastBaseIndex; I++)
                    {
                        BaseColorNames[I] = sr.ReadLine();
                        ColorGroups[I] = new List<Color>();
                        // The stored sample count is read only to move past its line. Just one
                        // triple per group is taken from the file.
                        int.Parse(sr.ReadLine());

                        // Splitting on single spaces leaves an empty last field from the trailing
                        // space. Only fields 0 to 2 are parsed.
                        string[] components =
                            sr.ReadLine().Split(separator);

                        // The first saved colour becomes the group's first seed. The coarse cells
                        // below add the rest.
                        ColorGroups[I].Add(Color.FromArgb(
                            int.Parse(components[0]),
                            int.Parse(components[1]),
                            int.Parse(components[2])));
                    }

                    // All 4096 coarse labels sit on one line, and cellIndex walks them in the
                    // order SaveBaseColors wrote them.
                    string[] cellLabels =
                        sr.ReadLine().Split(separator);

                    int cellIndex = 0;
                    for (int I = 0; I < GridCells; I++)
                    {
                        for (int J = 0; J < GridLevels; J++)
                        {
                            for (int K = 0; K < 16; K++)
                            {
                                // byte.Parse throws for values outside 0..255 or for a missing
                                // field. InitializeBaseColors then falls back to the defaults.
                                CoarseLabelCube[I, J, K] =
                                    byte.Parse(cellLabels[cellIndex++]);

                                // Adds the centre of the cell as a seed to the group its label
                                // names. For example, cell (0, 15, 3) adds (8, 248, 56). A label
                                // above LastBaseIndex finds a null list slot and throws, which
                                // also sends InitializeBaseColors to the defaults.
                                ColorGroups[CoarseLabelCube[I, J, K]]
                                    .Add(Color.FromArgb(
                                        I * 16 + 8,
                                        J * 16 + 8,
                                        K * 16 + 8));
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Reads the 16,777,216 label bytes in the order SaveLabelCube wrote them, then recomputes the
    /// label distances. FileShare.ReadWrite lets other handles keep the file open while it is read.
    /// </summary>
    public static void LoadLabelCube()
    {
        using (FileStream fileStream = new FileStream(
                 LabelCubeLoadPath,
                 FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
        {
            using (GZipStream zipStream = new GZipStream(
                 fileStream,
                 CompressionMode.Decompress))
            {
                    
                for (int I = 0; I < ChannelLevels; I++)
                {
                    for (int J = 0; J < ChannelLevels; J++)
                    {
                        for (int K = 0; K < ChannelLevels; K++)
                        {
                            LabelCube[I, J, K] =
                            (byte)zipStream.ReadByte();
                        }
                    }
                }

                // BuildDistanceMatrix reads LastBaseIndex and CoarseLabelCube, so LoadBaseColors
                // must already have run. EnsureInitialized calls the two loads in that order.
                BuildDistanceMatrix();
            }
        }
    }
        
    /// <summary>
    /// Lock taken by EnsureInitialized, RebuildLabelCube and BuildLabelCube. Monitor locks are
    /// reentrant, so BuildLabelCube can take it again while its caller already holds it.
    /// </summary>
    private static readonly object SyncRoot = new object();

    /// <summary>
    /// Relative folder combined with the executable directory below. Static initializers run in
    /// textual order, so this field must stay above every path field that uses it.
    /// </summary>
    public static readonly string AnalysisFolder
        = System.IO.Path.Combine("Plugins", "Analyse");

    /// <summary>
    /// Uses the same folder and file name as LabelCubeLoadPath, so what SaveLabelCube writes is
    /// what LoadLabelCube reads.
    /// </summary>
    private static readonly string LabelCubeSavePath =
        System.IO.Path.Combine(
            AppEnvironment.ExecutableDirectory,
            AnalysisFolder, "ColorTable.bin");
        
    /// <summary>
    /// Matches BaseColorsLoadPath, so a saved file is the one read at the next initialization.
    /// </summary>
    private static readonly string BaseColorsSavePath =
        System.IO.Path.Combine(
            AppEnvironment.ExecutableDirectory,
            AnalysisFolder, "BaseColors.bin");

    /// <summary>
    /// Set true by EnsureInitialized and by BuildLabelCube. Once it is set, EnsureInitialized
    /// returns without doing any work.
    /// </summary>
    private static volatile bool isInitialized = false;
    /// <summary>
    /// Passed by ref to InitializeBaseColors and cleared whenever the defaults are used. In that
    /// case the label cube is built from the default seeds instead of being read from a file made
    /// for other base colours.
    /// </summary>
    private static bool useCachedTables = true;

    /// <summary>
    /// Call before using any table. The first call loads or builds everything under the lock, and
    /// later calls return at once. Base colours come first because both BuildLabelCube and
    /// LoadLabelCube's distance step depend on ColorGroups, LastBaseIndex and CoarseLabelCube.
    /// </summary>
    public static void EnsureInitialized()
    {
        lock (SyncRoot)
        {
            if (isInitialized)
                return;

            // The literal true means the file is always tried first. The ref argument reports back
            // whether that file was actually used.
            InitializeBaseColors(
                true,
                   ref useCachedTables);
            // Reads useCachedTables after the call above may have cleared it, so a default
            // fallback always leads to a rebuild.
            InitializeLabelCube(      useCachedTables);

            isInitialized = true;
        }
    }

    /// <summary>
    /// On a successful load, loaded is left as it was. Any exception, such as a missing file, bad
    /// gzip data, a parse error or a null group, installs the defaults and sets loaded to false.
    /// </summary>
    private static void InitializeBaseColors(bool loadFromFile, ref bool loaded)
    {
        if (loadFromFile)
        {
            try
            {
                LoadBaseColors();
            }
            catch (Exception)
            {
                LoadDefaultBaseColors();
                loaded = false;
            }
        }
        else
        {
            LoadDefaultBaseColors();
            loaded = false;
        }
    }
    

    /// <summary>
    /// A failed read of the label cube file falls back to building the cube from the current seeds.
    /// BuildLabelCube takes SyncRoot again, which the reentrant lock allows.
    /// </summary>
    private static void InitializeLabelCube(bool loadFromFile)
    {
        if (loadFromFile)
        {
            try
            {
                LoadLabelCube();
            }
            catch (Exception)
            {
                BuildLabelCube();
            }
        }
        else
        {
            BuildLabelCube();
        }
    }

    /// <summary>
    /// 計算兩個顏色的距離。
    /// </summary>
    /// <param name="first">第一個顏色。</param>
    /// <param name="second">第二個顏色。</param>
    public static double ColorDistance(HsbColor first, HsbColor second)
    {
        // Converts both colours to RGB and hands them to the byte overload, so the HSB and RGB
        // inputs follow the same rules.
        return ColorDistance(HsbColor.ToColor(first), HsbColor.ToColor(second));
    }

    /// <summary>
    /// 計算兩個顏色的距離。
    /// </summary>
    /// <param name="first">第一個顏色。</param>
    /// <param name="second">第二個顏色。</param>
    public static double ColorDistance(Color first, Color second)
    {
        // Passes null for both cluster arguments.
        return ColorDistance(first.R, first.G, first.B, second.R, second.G, second.B, null, null);
    }

    /// <summary>
    /// A dark or mid grey, as ColorDistance tells them apart.
    /// </summary>
    public static bool IsGrey(byte r, byte g, byte b)
    {
        // The two tests match isDarkGrey and isMidGrey in ColorDistance. Dark grey means
        // saturation below 0.2 and brightness up to 0.4. Mid grey means saturation below 0.15 and
        // brightness above 0.4 up to 0.7. Change both places together.
        HsbColor hsb = HsbColor.FromColor(Color.FromArgb(r, g, b));
        return (hsb.Saturation < 0.2 && hsb.Brightness <= 0.4) || (hsb.Saturation < 0.15 && hsb.Brightness > 0.4 && hsb.Brightness <= 0.7);
    }

    /// <summary>
    /// 計算兩個顏色的距離。
    /// </summary>
    public static double ColorDistance(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2, ColorCluster cluster1, ColorCluster cluster2)
    {
        // Applies black, white and grey rules in a fixed order, and the first rule that matches
        // returns 0, 0.5 or 1. Pairs that match no rule get HsbColor.ColorDifference plus a
        // penalty of 1 when their redmean distance exceeds 110.
        Color color1 = Color.FromArgb(r1, g1, b1);
        Color color2 = Color.FromArgb(r2, g2, b2);
        HsbColor hsb1 = HsbColor.FromColor(color1);
        HsbColor hsb2 = HsbColor.FromColor(color2);
        double brightness1 = hsb1.Brightness;
        double brightness2 = hsb2.Brightness;
        double saturation1 = hsb1.Saturation;
        double saturation2 = hsb2.Saturation;
        // Hue is scaled by 360, so HsbColor.Hue is taken to lie in 0..1 and hue1 and hue2 are in
        // degrees.
        double hue1 = hsb1.Hue * 360;
        double hue2 = hsb2.Hue * 360;
        // Takes the shorter way around the hue circle. Hues of 350 and 10 give min(340, 20) = 20.
        double hueGap = Math.Min(Math.Abs(hue1 - hue2), 360 - (Math.Abs(hue1 - hue2)));
        double saturationGap = Math.Abs(saturation1 - saturation2);
        double brightnessGap = Math.Abs(brightness1 - brightness2);
        // The pair counts as close when the saturation gap plus the brightness gap is under 0.5,
        // for example 0.2 + 0.25 = 0.45.
        bool close =
            (saturationGap + brightnessGap < 0.5);
        // 如果其中一個是黑色
        bool isBlack1 = (brightness1 <= 0.15 || (brightness1 <= (0.2) && saturation1 <= (0.5)));
        // A colour is black when its brightness is at most 0.15 at any saturation, or at most 0.2
        // when its saturation is at most 0.5.
        bool isBlack2 = (brightness2 <= 0.15 || (brightness2 <= (0.2) && saturation2 <= (0.5)));
        // Two blacks that are not close skip this return and go on to the white and grey tests.
        if ((isBlack1 && isBlack2 && close))
            return ((0));
        // When exactly one colour is black and the two are close, the result is 0.5. The ternary
        // always gives 0.5 here because close is already true.
        if (((isBlack1 && !isBlack2) || (!isBlack1 && isBlack2)) && close)
            return (((close) ? (0.5) : 1));
        // 如果其中一個是白色
        bool closeForWhite =
            (saturationGap + brightnessGap < 0.4);
        // A black colour and a white one differ in brightness by more than 0.75, so close is false
        // for them. They skip the black returns and reach the white test, which returns 1.
        bool isWhite1 = (brightness1 > (0.95) && saturation1 < (0.1));
        bool isWhite2 = (brightness2 > (0.95) && saturation2 < (0.1));
        if (isWhite1 && isWhite2)
            return ((0));
        if ((isWhite1 || isWhite2) && !closeForWhite)
            return 1;
        if ((isWhite1 || isWhite2) && closeForWhite)
            return ((0.5));
        // Adds the squared hue gap in degrees to the squared brightness gap. With hueGap 10 and
        // brightnessGap 0.5, the sum is 100.25, which is within 144, so the hues count as close.
        bool hueClose =
            (hueGap <= (40) && (hueGap * hueGap + brightnessGap * brightnessGap <= (12 * 12)));
        // isDarkGrey1 and isDarkGrey2 test for a dark grey: saturation below 0.2 and brightness up to 0.4. isMidGrey1
        // and isMidGrey2 test for a mid grey: saturation below 0.15 and brightness from 0.4 up to 0.7.
        bool isDarkGrey1 =
            (saturation1 < (0.2) && brightness1 <= (0.4));
        bool isDarkGrey2 =
            (saturation2 < (0.2) && brightness2 <= (0.4));
        bool isMidGrey1 =
            (saturation1 < (0.15) && (brightness1 > (0.4)) && (brightness1 <= (0.7)));
        bool isMidGrey2 =
            (saturation2 < (0.15) && (brightness2 > (0.4)) && (brightness2 <= (0.7)));
        // Brightness splits at 0.4, so one colour is never both dark and mid grey. The grey rules
        // give 0 for two greys of the same tier with close hues and 0.5 for one dark and one mid
        // grey with close hues. They give 1 when exactly one colour is a dark grey, or exactly one
        // is a mid grey, and the hues are not close.
        if ((isDarkGrey1 && isDarkGrey2 && hueClose))
            return ((0));
        if ((isMidGrey1 && isMidGrey2 && hueClose))
            return ((0));
        if (((isMidGrey1 && isDarkGrey2)
            || (isDarkGrey1 && isMidGrey2)) && (hueClose))
            return ((0.5));
        // Two dark greys whose hues are not close match none of the grey returns and fall through
        // to the final formula.
        if (((isDarkGrey1 && !isDarkGrey2)
            || (!isDarkGrey1 && isDarkGrey2)) &&
            !hueClose)
            return 1;
        if (((isMidGrey1 && !isMidGrey2)
            || (!isMidGrey1 && isMidGrey2)) &&
            !hueClose)
            return 1;
        // Used only when no rule above applied. The redmean test adds a step of 1 on top of the
        // difference value once the redmean distance passes 110.
        return HsbColor.ColorDifference(r1, g1, b1, r2, g2, b2) + ((HsbColor.RedmeanDistance(color1, color2) <= 110) ? 0 : 1);
    }

    /// <summary>
    /// Uses System.Drawing's GetBrightness and GetSaturation, which give HSL lightness and
    /// saturation in 0..1, and GetHue in degrees. The thresholds therefore act on HSL values,
    /// unlike ColorDistance. The steps run in order: a near-identical check, hue cut-offs for vivid
    /// colours, the same black, white and grey rules, then graded limits. The result is 0, 0.5, 0.8
    /// or 1.
    /// </summary>
    public static double HueAwareDistance(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
    {
        Color color1 = Color.FromArgb(r1, g1, b1);
        Color color2 = Color.FromArgb(r2, g2, b2);

        double brightness1 = color1.GetBrightness();
        double brightness2 = color2.GetBrightness();
        double saturation1 = color1.GetSaturation();
        double saturation2 = color2.GetSaturation();
        double hue1 = color1.GetHue();
        double hue2 = color2.GetHue();

        // strictHueLimit and looseHueLimit are the strict and loose hue limits in degrees. strictGapLimit and looseGapLimit are the strict and
        // loose saturation-gap limits. The tier checks below overwrite these defaults.
        double? strictHueLimit = 15.0;
        double? looseHueLimit = 20.0;
        double strictGapLimit = 0.7;
        double looseGapLimit = 1;

        // Shortest distance around the 360-degree hue circle, so it never exceeds 180.
        double hueGap
            = Math.Min(Math.Abs(hue1 - hue2), 360 - Math.Abs(hue1 - hue2));
        double saturationGap 
            = Math.Abs(saturation1 - saturation2);
        double brightnessGap
            = Math.Abs(brightness1 - brightness2);

        // Squared RGB distance under 40 (written as 5 * 8) counts as identical. (100,100,100)
        // against (103,105,100) gives 9 + 25 = 34, so the result is 0. Against (107,100,100) it
        // gives 49, and the checks continue.
        if ((r1 - r2) * (r1 - r2) + (g1 - g2) * (g1 - g2) + (b1 - b2) * (b1 - b2) < 5 * 8)
        {
            return 0;
        }

        // If either colour is at least moderately vivid, hues more than 35 degrees apart return 1
        // at once.
        if ((saturation1 >= 0.2 && brightness1 >= 0.2 && saturation1 + brightness1 >= 0.6)
            || (saturation2 >= 0.2 && brightness2 >= 0.2 && saturation2 + brightness2 >= 0.6))
        {
            if (hueGap > 35)
            {
                return 1;
            }
        }

        // Any colour that passes this stronger test also passes the one above, so for such pairs
        // the effective hue cut-off is 25 degrees, inclusive.
        if ((saturation1 >= 0.3 && brightness1 >= 0.3 && saturation1 + brightness1 >= 0.8)
            || (saturation2 >= 0.3 && brightness2 >= 0.3 && saturation2 + brightness2 >= 0.8))
        {
            if (hueGap >= 25)
            {
                return 1;
            }
        }

        // The black, white and grey rules from ColorDistance are repeated here on HSL values.
        // White here means lightness above 0.95 with saturation below 0.1.
        bool close = (saturationGap + brightnessGap < 0.5);
        bool isBlack1 = (brightness1 <= 0.15 || (brightness1 <= (0.2) && saturation1 <= (0.5)));
        bool isBlack2 = (brightness2 <= 0.15 || (brightness2 <= (0.2) && saturation2 <= (0.5)));
        if ((isBlack1 && isBlack2 && close))
            return ((0));
        // The ternary always yields 0.5 because close is already true inside this branch.
        if (((isBlack1 && !isBlack2) || (!isBlack1 && isBlack2)) && close)
            return (((close) ? (0.5) : 1));

        bool closeForWhite = (saturationGap + brightnessGap < 0.4);
        bool isWhite1 = (brightness1 > (0.95) && saturation1 < (0.1));
        bool isWhite2 = (brightness2 > (0.95) && saturation2 < (0.1));
        if (isWhite1 && isWhite2)
            return ((0));
        if ((isWhite1 || isWhite2) && !closeForWhite)
            return 1;
        if ((isWhite1 || isWhite2) && closeForWhite)
            return ((0.5));

        bool hueClose = (hueGap <= (40) && (hueGap * hueGap + brightnessGap * brightnessGap <= (12 * 12)));
        bool isDarkGrey1 = (saturation1 < (0.2) && brightness1 <= (0.4));
        bool isDarkGrey2 = (saturation2 < (0.2) && brightness2 <= (0.4));
        bool isMidGrey1 =
            (saturation1 < (0.15) && (brightness1 > (0.4)) && (brightness1 <= (0.7)));
        bool isMidGrey2 =
            (saturation2 < (0.15) && (brightness2 > (0.4)) && (brightness2 <= (0.7)));
        if ((isDarkGrey1 && isDarkGrey2 && hueClose))
            return ((0));
        if ((isMidGrey1 && isMidGrey2 && hueClose))
            return ((0));
        if (((isMidGrey1 && isDarkGrey2)
            || (isDarkGrey1 && isMidGrey2)) && (hueClose))
            return ((0.5));
        if (((isDarkGrey1 && !isDarkGrey2)
            || (!isDarkGrey1 && isDarkGrey2)) && 
            !hueClose)
            return 1;
        if (((isMidGrey1 && !isMidGrey2)
            || (!isMidGrey1 && isMidGrey2)) &&
            !hueClose)
            return 1;


        // Each tier below fires when either colour meets it, and each overwrites only the limits
        // it sets. A pair that meets several tiers keeps the values from the last one it meets.
        if (saturation1 + brightness1 < 0.2 || saturation2 + brightness2 < 0.2)
        {
            // hueGap is at most 180, so a 360 limit never fails on hue. For such pairs only the
            // saturation gap decides the grade, unless a later tier resets the hue limits.
            strictHueLimit = 360;
            looseHueLimit = 360;
            strictGapLimit = 0.4;
            looseGapLimit = 0.7;
        }

        if ((saturation1 > 0.05 && brightness1 > 0.05 && saturation1 + brightness1 > 0.4)
            || (saturation2 > 0.05 && brightness2 > 0.05 && saturation2 + brightness2 > 0.4))
        {
            strictHueLimit = 120;
            looseHueLimit = 360;
            strictGapLimit =  0.6;
            looseGapLimit = 0.85;
        }
        // Narrows only the hue limits and keeps the gap limits from whatever tier ran before.
        if ((brightness1 > 0.3 && saturation1 + brightness1 > 0.6)
            || (brightness2 > 0.3 && saturation2 + brightness2 > 0.6))
        {
            strictHueLimit = 35;
            looseHueLimit = 45;
        }
        if ((brightness1 > 0.5 && saturation1 + brightness1 > 1)
            || (brightness2 > 0.5 && saturation2 + brightness2 > 1))
        {
            strictHueLimit = 25;
            looseHueLimit = 30;
        }
        // The brightest tier also resets the gap limits to 0.6 and 0.85.
        if ((brightness1 > 0.7 && saturation1 + brightness1 > 1.4)
            || (brightness2 > 0.7 && saturation2 + brightness2 > 1.4))
        {
            strictHueLimit = 20;
            looseHueLimit = 25;
            strictGapLimit = 0.6;
            looseGapLimit = 0.85;
        }

        // Example with hue limits 25/30 and gap limits 0.6/0.85. hueGap 22 with saturationGap 0.7
        // fails the first test on the gap, then passes 22 < 25 and 0.7 < 0.85, giving 0.5. hueGap
        // 28 with the same gap misses both halves of the second test and passes the third, giving
        // 0.8.
        if (hueGap < strictHueLimit && saturationGap < strictGapLimit)
            return 0;
        else if ((hueGap < looseHueLimit && saturationGap < strictGapLimit) || (hueGap < strictHueLimit && saturationGap < looseGapLimit))
            return 0.5;
        else if (hueGap < looseHueLimit && saturationGap < looseGapLimit)
            return 0.8;
        else
            return 1;
    }

    public static double EuclideanDistance(byte r1, byte g1, byte b1, byte r2, byte g2, byte b2)
    {
        // Plain RGB distance. Bytes widen to int before subtracting, so a negative difference is
        // fine. (0,0,0) against (3,4,0) gives 5.
        return Math.Sqrt((r1 - r2) * (r1 - r2) + (g1 - g2) * (g1 - g2) + (b1 - b2) * (b1 - b2));
    }

    /// <summary>
    /// Looks up each colour's coarse label, then multiplies the squared RGB distance by the hop
    /// count between the labels and divides by 2500. Colours with the same label give 0 whatever
    /// their RGB gap. For example, (10,20,30) and (40,20,30) fall in cells (0,1,1) and (2,1,1). If
    /// their labels are one hop apart, the result is 900 × 1 / 2500 = 0.36.
    /// </summary>
    public static double WeightedDistance(byte r1, byte g1, byte b1,byte r2, byte g2, byte b2)
    {
        uint h = CoarseLabelCube[
            r1 / 16, g1 / 16, b1 / 16];
        uint i = CoarseLabelCube[
            r2 / 16, g2 / 16, b2 / 16];

        int j = DistanceMatrix[h, i];

        // The product is an int of at most 256 × 195075, about 49.9 million. The division by
        // 2500.0 then makes the result a double.
        return j * ((r1 - r2) * (r1 - r2)
            + (g1 - g2) * (g1 - g2) + (b1 - b2) * (b1 - b2)) / (50.0 * 50.0);
    }

    /// <summary>
    /// Rebuilds LabelCube and the distance matrices from the current ColorGroups under the lock. It
    /// rereads no file and leaves CoarseLabelCube unchanged.
    /// </summary>
    public static void RebuildLabelCube()
    {
        lock (SyncRoot)
        {
            BuildLabelCube();
        }
    }

    /// <summary>
    /// Grows every seed's region through the 6-connected RGB lattice in breadth-first order. Each
    /// queue entry pairs a voxel with the seed it was reached from. A neighbour takes that seed and
    /// its label when the seed is strictly closer, by squared RGB distance, than the seed it
    /// already holds, and is then queued to spread further. The working array takes about 64 MiB, 4
    /// bytes per voxel.
    /// </summary>
    private static void BuildLabelCube()
    {
        lock (SyncRoot)
        {
        int dir;
        var queue = new LinkedList<KeyValuePair<Color, Color>>();
        // Starts as all zeros, so every voxel begins as if its nearest seed were (0,0,0) with
        // label 0. A seed takes over a voxel only when it is strictly closer than the origin. In
        // the defaults, group 0 is Black with a seed at (0,0,0), which matches that start.
        byte[, ,,] nearestSeed = new byte[ChannelLevels, ChannelLevels, ChannelLevels, 4];

        byte voxelR, voxelG, voxelB;
        int neighbourR, neighbourG, neighbourB;

        double newDistance;
        double currentDistance;

        byte seedR, seedG, seedB;

        Color voxel, seed, neighbour;
        KeyValuePair<Color, Color> entry;

        // The six unit steps along the R, G and B axes.
        int[,] directions = new int[,] {
                {  1,  0,  0 },
                { -1,  0,  0 },
                {  0,  1,  0 },
                {  0, -1,  0 },
                {  0,  0,  1 },
                {  0,  0, -1 } };

        // The loop counter is a byte, so the loop ends only while LastBaseIndex is at most 254.
        for (byte group = 0; group <= LastBaseIndex; group++)
        {
            // Every group from 0 to LastBaseIndex needs a non-null list here. If the same colour
            // appears in two groups, the later group overwrites that voxel's label.
            foreach (Color clr in ColorGroups[group])
            {
                nearestSeed[clr.R, clr.G, clr.B, 0] = clr.R;
                nearestSeed[clr.R, clr.G, clr.B, 1] = clr.G;
                nearestSeed[clr.R, clr.G, clr.B, 2] = clr.B;
                nearestSeed[clr.R, clr.G, clr.B, 3] = group;
                LabelCube[clr.R, clr.G, clr.B] = group;

                // Each seed starts paired with itself, at distance 0, and a seed's own voxel can
                // never be taken over.
                queue.AddLast(new KeyValuePair<Color, Color>(clr, clr));
            }
        }

        newDistance = 0;
        // Entries are read from the front and appended at the back, so they are handled in
        // first-in, first-out order.
        while (queue.Count > 0)
        {
            newDistance++;

            seed = queue.First.Value.Value;
            voxel = queue.First.Value.Key;
            seedR = seed.R;
            seedG = seed.G;
            seedB = seed.B;
            voxelR = voxel.R;
            voxelG = voxel.G;
            voxelB = voxel.B;
            for (dir = 0; dir < 6; dir++)
            {
                neighbourR = voxelR + directions[dir, 0];
                neighbourG = voxelG + directions[dir, 1];
                neighbourB = voxelB + directions[dir, 2];
                // Skips steps that would leave the 0..255 range on the outer faces of the cube.
                if (!(neighbourR >= 0 && neighbourR <= 255 && neighbourG >= 0 && neighbourG <= 255
                    && neighbourB >= 0 && neighbourB <= 255))
                    continue;

                // Distance from the neighbour to the seed it holds now, or to the origin if no
                // seed has reached it yet.
                int currentDR = (neighbourR - nearestSeed[neighbourR, neighbourG, neighbourB, 0]),
                    currentDG = (neighbourG - nearestSeed[neighbourR, neighbourG, neighbourB, 1]),
                    currentDB = (neighbourB - nearestSeed[neighbourR, neighbourG, neighbourB, 2]);
                currentDistance = (currentDR * currentDR + currentDG * currentDG + currentDB * currentDB);

                int newDR = (neighbourR - seedR),
                    newDG = (neighbourG - seedG),
                    newDB = (neighbourB - seedB);
                newDistance = (newDR * newDR + newDG * newDG + newDB * newDB);

                // The test is strict, so ties keep the earlier seed. A voxel is queued again only
                // when its distance drops, which can happen only a limited number of times, so the
                // loop ends.
                if (currentDistance > newDistance)
                {
                    nearestSeed[neighbourR, neighbourG, neighbourB, 0] = seedR;
                    nearestSeed[neighbourR, neighbourG, neighbourB, 1] = seedG;
                    nearestSeed[neighbourR, neighbourG, neighbourB, 2] = seedB;
                    // Copies the label stored at the seed's own voxel, which was set during
                    // seeding and never changes afterwards.
                    nearestSeed[neighbourR, neighbourG, neighbourB, 3] = nearestSeed[seedR, seedG, seedB, 3];
                    // The label is taken from the seed carried by this entry, so it matches the
                    // nearest seed stored for the neighbour.
                    LabelCube[neighbourR, neighbourG, neighbourB] =
                    nearestSeed[neighbourR, neighbourG, neighbourB, 3];

                    neighbour = Color.FromArgb(neighbourR, neighbourG, neighbourB);
                    entry = new KeyValuePair<Color, Color>(neighbour, seed);

                    queue.AddLast(entry);
                }
            }

            // The head entry is removed only after all six of its neighbours are checked, because
            // voxel and seed were read from it.
            queue.RemoveFirst();
        }

        // The labels are rebuilt, so the label distances are recomputed as well. Marking the state
        // initialized stops EnsureInitialized from repeating the work.
        BuildDistanceMatrix();

            isInitialized = true;
        }
    }

    /// <summary>
    /// Builds the label adjacency from touching coarse cells, then finds shortest hop counts with
    /// Floyd–Warshall. Only rows and columns 0..LastBaseIndex are written.
    /// </summary>
    private static void BuildDistanceMatrix()
    {
        // 256 stands for "not connected". The diagonal is set to 0 next.
        for (int i = 0; i <= LastBaseIndex; i++)
            for (int j = 0; j <= LastBaseIndex; j++)
                AdjacencyMatrix[i, j] = ChannelLevels;
        for (int i = 0; i <= LastBaseIndex; i++)
            AdjacencyMatrix[i, i] = 0;

        // Compares each cell with the neighbours offset by 0 or 1 on every axis, which includes
        // the edge and corner diagonals. The zero offset compares a cell with itself and changes
        // nothing. Neighbours on the lower side are covered because each pair is also met from its
        // lower cell.
        for (int i = 0; i < 16; i++)
            for (int j = 0; j < 16; j++)
                for (int k = 0; k < 16; k++)
                    for (int l = 0; l <= 1; l++)
                        for (int m = 0; m <= 1; m++)
                            for (int n = 0; n <= 1; n++)
                                if (i + l < 16 && j + m < 16 && k + n < 16)
                                {
                                    if (CoarseLabelCube[i, j, k]
                                        != CoarseLabelCube[
                                            i + l, j + m, k + n])
                                    {
                                        // Both directions are set, so the matrix stays symmetric.
                                        AdjacencyMatrix[
                                            CoarseLabelCube[i, j, k],
                                             CoarseLabelCube[
                                                 i + l, j + m, k + n]] = 1;
                                        AdjacencyMatrix[
                                            CoarseLabelCube[
                                                i + l, j + m, k + n],
                                                CoarseLabelCube[
                                                i, j, k]] = 1;
                                    }
                                }

        for (int i = 0; i <= LastBaseIndex; i++)
            for (int j = 0; j <= LastBaseIndex; j++)
                DistanceMatrix[i, j] = AdjacencyMatrix[i, j];

        // The middle label k must be the outermost loop for Floyd–Warshall. If A touches B and B
        // touches C but A does not touch C, D[A,C] becomes 1 + 1 = 2. Sums of 256 + 256 fit in an
        // int, and the minimum never rises above 256.
        for (int k = 0; k <= LastBaseIndex; k++)
            for (int i = 0; i <= LastBaseIndex; i++)
                for (int j = 0; j <= LastBaseIndex; j++)
                    DistanceMatrix[i, j] = Math.Min(DistanceMatrix[i, j], DistanceMatrix[i, k] + DistanceMatrix[k, j]);
    }

    /// <summary>
    /// Creates 12 groups, indices 0 to 11, in this order: Black, White, Gray, Blue, Red, Green,
    /// Orange, Brown, Yellow, Pink, Cyan, Purple. LastBaseIndex ends at 11. The sections further
    /// down add seeds by literal index, so the order of the named blocks must not change. Every
    /// group ends with at least one seed, which the seeding loop in BuildLabelCube relies on.
    /// </summary>
    private static void LoadDefaultBaseColors()
    {
        // Fresh arrays drop anything a failed LoadBaseColors left behind.
        BaseColorNames = new string[256 + 9];
        ColorGroups = new List<Color>[256];

        // Each following block increments LastBaseIndex before naming its group, so a group's
        // index equals its position in this list.
        LastBaseIndex = 0;
        BaseColorNames[LastBaseIndex] =
            ("Black");
        ColorGroups[LastBaseIndex] = new List<Color>();
        ColorGroups[LastBaseIndex].Add(Color.Black);
            
        BaseColorNames[++LastBaseIndex]
                    = ("White");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();
        ColorGroups[
            LastBaseIndex].Add(Color.White);

        // Gray, Blue, Orange, Brown, Yellow and Pink start with no seeds here. They get them from
        // the index-based sections below.
        BaseColorNames[++LastBaseIndex]
                    = ("Gray");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Blue");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Red");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0xFF,0,0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0x7F, 0, 0));

        BaseColorNames[++LastBaseIndex]
                    = ("Green");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 0x40, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 128, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 128, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 192, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 192, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 192, 128));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 255, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 255, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 255, 128));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 0x40, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 128, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 128, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 192, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 192, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 192, 128));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 255, 0));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 255, 64));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 255, 128));

        BaseColorNames[++LastBaseIndex]
                    = ("Orange");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Brown");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Yellow");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Pink");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();

        BaseColorNames[++LastBaseIndex]
                    = ("Cyan");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 0xff, 0xff));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 192, 0xff));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 0xff, 0xdf));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(0, 192, 0xdf));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 0xff, 0xff));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 192, 0xff));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 0xff, 0xdf));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(32, 192, 0xdf));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(127, 0xff, 0xff));

        BaseColorNames[++LastBaseIndex]
                    = ("Purple");
        ColorGroups[LastBaseIndex]
                    = new List<Color>();
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(187, 0, 255));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(87, 0, 127));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(127, 0, 0x6E));
        ColorGroups[
            LastBaseIndex].Add(Color.FromArgb(127, 0, 0x37));

        // Index 10 is Cyan.
        ColorGroups[10].Add(Color.FromArgb(60, 156, 227));
        ColorGroups[10].Add(Color.FromArgb(60, 150, 233));
        ColorGroups[10].Add(Color.FromArgb(60, 225, 237));
        ColorGroups[10].Add(Color.FromArgb(60, 187, 205));
        ColorGroups[10].Add(Color.FromArgb(60, 172, 190));
        ColorGroups[10].Add(Color.FromArgb(60, 167, 197));
        ColorGroups[10].Add(Color.FromArgb(80, 227, 241));
        ColorGroups[10].Add(Color.FromArgb(97, 229, 243));
        ColorGroups[10].Add(Color.FromArgb(0, 245, 216));
        ColorGroups[10].Add(Color.FromArgb(0, 235, 244));
        ColorGroups[10].Add(Color.FromArgb(0, 211, 246));
        ColorGroups[10].Add(Color.FromArgb(0, 202, 204));

        // Index 4 is Red.
        ColorGroups[4].Add(Color.FromArgb(255, 10, 7));
        ColorGroups[4].Add(Color.FromArgb(255, 32, 27));
        ColorGroups[4].Add(Color.FromArgb(255, 41, 11));
        ColorGroups[4].Add(Color.FromArgb(255, 10, 43));
        ColorGroups[4].Add(Color.FromArgb(238, 14, 25));
        ColorGroups[4].Add(Color.FromArgb(238, 31, 11));
        ColorGroups[4].Add(Color.FromArgb(216, 5, 7));
        ColorGroups[4].Add(Color.FromArgb(216, 14, 2));
        ColorGroups[4].Add(Color.FromArgb(190, 15, 11));
        ColorGroups[4].Add(Color.FromArgb(156, 17, 10));

        // Index 7 is Brown.
        ColorGroups[7].Add(Color.FromArgb(99, 54, 5));
        ColorGroups[7].Add(Color.FromArgb(111, 60, 25));
        ColorGroups[7].Add(Color.FromArgb(111, 67, 4));
        ColorGroups[7].Add(Color.FromArgb(111, 93, 11));
        ColorGroups[7].Add(Color.FromArgb(125, 75, 17));
        ColorGroups[7].Add(Color.FromArgb(125, 90, 8));
        ColorGroups[7].Add(Color.FromArgb(125, 65, 7));
        ColorGroups[7].Add(Color.FromArgb(125, 50, 10));
        ColorGroups[7].Add(Color.FromArgb(146, 72, 8));
        ColorGroups[7].Add(Color.FromArgb(146, 84, 9));
        ColorGroups[7].Add(Color.FromArgb(146, 106, 9));
        ColorGroups[7].Add(Color.FromArgb(146, 99, 20));
        ColorGroups[7].Add(Color.FromArgb(146, 79, 18));
        ColorGroups[7].Add(Color.FromArgb(146, 97, 32));
        ColorGroups[7].Add(Color.FromArgb(146, 111, 41));
        ColorGroups[7].Add(Color.FromArgb(161, 102, 13));
        ColorGroups[7].Add(Color.FromArgb(161, 106, 6));
        ColorGroups[7].Add(Color.FromArgb(161, 75, 4));
        ColorGroups[7].Add(Color.FromArgb(161, 88, 34));
        ColorGroups[7].Add(Color.FromArgb(177, 121, 6));
        ColorGroups[7].Add(Color.FromArgb(177, 111, 30));
        ColorGroups[7].Add(Color.FromArgb(177, 100, 6));

        // Index 6 is Orange.
        ColorGroups[6].Add(Color.FromArgb(202, 85, 14));
        ColorGroups[6].Add(Color.FromArgb(202, 115, 8));
        ColorGroups[6].Add(Color.FromArgb(202, 107, 21));
        ColorGroups[6].Add(Color.FromArgb(218, 130, 4));
        ColorGroups[6].Add(Color.FromArgb(218, 104, 7));
        ColorGroups[6].Add(Color.FromArgb(218, 80, 8));
        ColorGroups[6].Add(Color.FromArgb(218, 104, 20));
        ColorGroups[6].Add(Color.FromArgb(239, 123, 7));
        ColorGroups[6].Add(Color.FromArgb(239, 95, 7));
        ColorGroups[6].Add(Color.FromArgb(239, 99, 25));
        ColorGroups[6].Add(Color.FromArgb(255, 128, 7));
        ColorGroups[6].Add(Color.FromArgb(255, 119, 26));
        ColorGroups[6].Add(Color.FromArgb(255, 105, 9));
        ColorGroups[6].Add(Color.FromArgb(255, 96, 24));

        ColorGroups[4].Add(Color.FromArgb(255, 73, 11));
        ColorGroups[4].Add(Color.FromArgb(255, 47, 24));
        ColorGroups[4].Add(Color.FromArgb(255, 31, 47));
        ColorGroups[4].Add(Color.FromArgb(255, 9, 62));
        ColorGroups[4].Add(Color.FromArgb(255, 44, 48));

        // Index 1 is White.
        ColorGroups[1].Add(Color.FromArgb(255, 247, 248));
        ColorGroups[1].Add(Color.FromArgb(255, 246, 232));
        ColorGroups[1].Add(Color.FromArgb(255, 234, 237));
        ColorGroups[1].Add(Color.FromArgb(255, 232, 250));
        ColorGroups[1].Add(Color.FromArgb(244, 248, 244));

        // Index 8 is Yellow.
        ColorGroups[8].Add(Color.FromArgb(255, 209, 41));
        ColorGroups[8].Add(Color.FromArgb(255, 209, 8));
        ColorGroups[8].Add(Color.FromArgb(255, 177, 26));
        ColorGroups[8].Add(Color.FromArgb(255, 192, 3));
        ColorGroups[8].Add(Color.FromArgb(255, 204, 61));
        ColorGroups[8].Add(Color.FromArgb(255, 242, 35));
        ColorGroups[8].Add(Color.FromArgb(255, 246, 6));
        ColorGroups[8].Add(Color.FromArgb(255, 247, 65));
        ColorGroups[8].Add(Color.FromArgb(255, 213, 58));
        ColorGroups[8].Add(Color.FromArgb(255, 245, 105));
        ColorGroups[8].Add(Color.FromArgb(255, 240, 130));
        ColorGroups[8].Add(Color.FromArgb(255, 202, 88));
        ColorGroups[8].Add(Color.FromArgb(255, 181, 75));
        ColorGroups[8].Add(Color.FromArgb(255, 167, 59));
        ColorGroups[8].Add(Color.FromArgb(237, 194, 13));
        ColorGroups[8].Add(Color.FromArgb(237, 186, 48));
        ColorGroups[8].Add(Color.FromArgb(237, 224, 56));
        ColorGroups[8].Add(Color.FromArgb(237, 240, 8));
        ColorGroups[8].Add(Color.FromArgb(237, 241, 69));
        ColorGroups[8].Add(Color.FromArgb(217, 239, 11));
        ColorGroups[8].Add(Color.FromArgb(217, 209, 10));
        ColorGroups[8].Add(Color.FromArgb(217, 213, 43));
        ColorGroups[8].Add(Color.FromArgb(217, 243, 32));
        ColorGroups[8].Add(Color.FromArgb(217, 217, 33));
        ColorGroups[8].Add(Color.FromArgb(217, 182, 6));

        // Index 5 is Green.
        ColorGroups[5].Add(Color.FromArgb(153, 222, 26));
        ColorGroups[5].Add(Color.FromArgb(153, 202, 8));
        ColorGroups[5].Add(Color.FromArgb(153, 192, 40));
        ColorGroups[5].Add(Color.FromArgb(153, 236, 47));
        ColorGroups[5].Add(Color.FromArgb(153, 185, 65));
        ColorGroups[5].Add(Color.FromArgb(153, 235, 84));
        ColorGroups[5].Add(Color.FromArgb(153, 193, 84));
        ColorGroups[7].Add(Color.FromArgb(153, 126, 14));
        ColorGroups[5].Add(Color.FromArgb(131, 172, 12));
        ColorGroups[5].Add(Color.FromArgb(131, 152, 40));
        ColorGroups[5].Add(Color.FromArgb(131, 172, 58));
        ColorGroups[5].Add(Color.FromArgb(131, 204, 61));
        ColorGroups[5].Add(Color.FromArgb(131, 222, 63));
        ColorGroups[5].Add(Color.FromArgb(131, 219, 19));
        ColorGroups[5].Add(Color.FromArgb(131, 239, 6));
        ColorGroups[5].Add(Color.FromArgb(131, 205, 6));
        ColorGroups[5].Add(Color.FromArgb(131, 244, 35));
        ColorGroups[5].Add(Color.FromArgb(131, 239, 74));
        ColorGroups[5].Add(Color.FromArgb(131, 242, 89));
        ColorGroups[5].Add(Color.FromArgb(131, 207, 72));
        ColorGroups[5].Add(Color.FromArgb(108, 144, 10));
        ColorGroups[5].Add(Color.FromArgb(108, 151, 43));
        ColorGroups[5].Add(Color.FromArgb(108, 170, 72));
        ColorGroups[5].Add(Color.FromArgb(108, 205, 66));
        ColorGroups[5].Add(Color.FromArgb(108, 237, 68));
        ColorGroups[5].Add(Color.FromArgb(108, 240, 28));
        ColorGroups[5].Add(Color.FromArgb(108, 229, 8));
        ColorGroups[5].Add(Color.FromArgb(108, 203, 13));
        ColorGroups[5].Add(Color.FromArgb(108, 206, 33));
        ColorGroups[5].Add(Color.FromArgb(88, 140, 8));
        ColorGroups[5].Add(Color.FromArgb(88, 148, 34));
        ColorGroups[5].Add(Color.FromArgb(88, 168, 58));
        ColorGroups[5].Add(Color.FromArgb(88, 177, 59));
        ColorGroups[5].Add(Color.FromArgb(88, 198, 68));
        ColorGroups[5].Add(Color.FromArgb(88, 218, 62));
        ColorGroups[5].Add(Color.FromArgb(88, 245, 64));
        ColorGroups[5].Add(Color.FromArgb(88, 238, 95));
        ColorGroups[5].Add(Color.FromArgb(88, 247, 116));
        ColorGroups[5].Add(Color.FromArgb(88, 248, 145));
        ColorGroups[5].Add(Color.FromArgb(88, 187, 124));
        ColorGroups[5].Add(Color.FromArgb(88, 251, 167));
        ColorGroups[5].Add(Color.FromArgb(88, 188, 6));
        ColorGroups[5].Add(Color.FromArgb(88, 217, 31));
        ColorGroups[5].Add(Color.FromArgb(61, 117, 9));
        ColorGroups[5].Add(Color.FromArgb(61, 115, 38));
        ColorGroups[5].Add(Color.FromArgb(61, 143, 50));
        ColorGroups[5].Add(Color.FromArgb(61, 144, 25));
        ColorGroups[5].Add(Color.FromArgb(61, 167, 8));
        ColorGroups[5].Add(Color.FromArgb(61, 135, 6));
        ColorGroups[5].Add(Color.FromArgb(61, 151, 48));
        ColorGroups[5].Add(Color.FromArgb(61, 122, 49));
        ColorGroups[5].Add(Color.FromArgb(61, 161, 59));
        ColorGroups[5].Add(Color.FromArgb(61, 169, 74));
        ColorGroups[5].Add(Color.FromArgb(61, 175, 35));
        ColorGroups[5].Add(Color.FromArgb(61, 185, 38));
        ColorGroups[5].Add(Color.FromArgb(61, 206, 64));
        ColorGroups[5].Add(Color.FromArgb(61, 226, 75));
        ColorGroups[5].Add(Color.FromArgb(61, 198, 76));
        ColorGroups[5].Add(Color.FromArgb(61, 239, 14));
        ColorGroups[5].Add(Color.FromArgb(61, 223, 12));
        ColorGroups[5].Add(Color.FromArgb(61, 240, 50));
        ColorGroups[5].Add(Color.FromArgb(61, 240, 68));
        ColorGroups[5].Add(Color.FromArgb(33, 114, 7));
        ColorGroups[5].Add(Color.FromArgb(33, 87, 16));
        ColorGroups[5].Add(Color.FromArgb(33, 70, 3));
        ColorGroups[5].Add(Color.FromArgb(33, 103, 46));
        ColorGroups[5].Add(Color.FromArgb(33, 126, 51));
        ColorGroups[5].Add(Color.FromArgb(33, 105, 8));
        ColorGroups[5].Add(Color.FromArgb(33, 109, 27));
        ColorGroups[5].Add(Color.FromArgb(33, 114, 49));
        ColorGroups[5].Add(Color.FromArgb(33, 126, 9));
        ColorGroups[5].Add(Color.FromArgb(33, 142, 7));
        ColorGroups[5].Add(Color.FromArgb(33, 125, 24));
        ColorGroups[5].Add(Color.FromArgb(33, 124, 53));
        ColorGroups[5].Add(Color.FromArgb(33, 147, 44));
        ColorGroups[5].Add(Color.FromArgb(33, 157, 11));
        ColorGroups[5].Add(Color.FromArgb(33, 158, 30));
        ColorGroups[5].Add(Color.FromArgb(33, 162, 50));
        ColorGroups[5].Add(Color.FromArgb(33, 183, 6));
        ColorGroups[5].Add(Color.FromArgb(33, 193, 24));
        ColorGroups[5].Add(Color.FromArgb(33, 235, 12));
        ColorGroups[5].Add(Color.FromArgb(33, 236, 32));
        ColorGroups[5].Add(Color.FromArgb(33, 241, 41));
        ColorGroups[5].Add(Color.FromArgb(33, 241, 58));
        ColorGroups[5].Add(Color.FromArgb(33, 201, 51));
        ColorGroups[5].Add(Color.FromArgb(33, 241, 86));
        // Repeats the line above. BuildLabelCube queues both copies, but the second one finds no
        // strictly closer voxel and adds nothing.
        ColorGroups[5].Add(Color.FromArgb(33, 241, 86));
        ColorGroups[5].Add(Color.FromArgb(33, 251, 121));
        ColorGroups[5].Add(Color.FromArgb(33, 251, 139));
        ColorGroups[5].Add(Color.FromArgb(33, 204, 119));
        ColorGroups[5].Add(Color.FromArgb(33, 190, 95));
        ColorGroups[5].Add(Color.FromArgb(33, 163, 74));
        ColorGroups[5].Add(Color.FromArgb(9, 245, 74));
        ColorGroups[5].Add(Color.FromArgb(9, 250, 111));
        ColorGroups[5].Add(Color.FromArgb(9, 248, 137));
        ColorGroups[5].Add(Color.FromArgb(9, 219, 127));
        ColorGroups[5].Add(Color.FromArgb(9, 195, 90));
        ColorGroups[5].Add(Color.FromArgb(9, 170, 65));
        ColorGroups[5].Add(Color.FromArgb(9, 146, 54));
        ColorGroups[5].Add(Color.FromArgb(9, 109, 45));
        ColorGroups[5].Add(Color.FromArgb(9, 100, 27));
        ColorGroups[5].Add(Color.FromArgb(9, 81, 20));
        ColorGroups[5].Add(Color.FromArgb(9, 78, 10));
        ColorGroups[5].Add(Color.FromArgb(9, 134, 10));
        ColorGroups[5].Add(Color.FromArgb(9, 189, 28));
        ColorGroups[5].Add(Color.FromArgb(9, 233, 14));
        ColorGroups[5].Add(Color.FromArgb(9, 238, 47));

        // Index 3 is Blue.
        ColorGroups[3].Add(Color.FromArgb(0, 5, 248));
        ColorGroups[3].Add(Color.FromArgb(0, 52, 245));
        ColorGroups[3].Add(Color.FromArgb(0, 106, 249));
        ColorGroups[3].Add(Color.FromArgb(0, 116, 209));
        ColorGroups[3].Add(Color.FromArgb(0, 89, 190));
        ColorGroups[3].Add(Color.FromArgb(0, 55, 171));
        ColorGroups[3].Add(Color.FromArgb(0, 16, 188));
        ColorGroups[3].Add(Color.FromArgb(0, 50, 132));
        ColorGroups[3].Add(Color.FromArgb(0, 13, 140));
        ColorGroups[3].Add(Color.FromArgb(0, 32, 97));
        ColorGroups[3].Add(Color.FromArgb(0, 10, 98));
        ColorGroups[3].Add(Color.FromArgb(0, 7, 68));
        ColorGroups[3].Add(Color.FromArgb(0, 53, 78));
        ColorGroups[3].Add(Color.FromArgb(0, 64, 106));
        ColorGroups[3].Add(Color.FromArgb(0, 84, 111));
        ColorGroups[3].Add(Color.FromArgb(0, 98, 148));
        ColorGroups[3].Add(Color.FromArgb(0, 98, 172));
        ColorGroups[3].Add(Color.FromArgb(0, 114, 198));
        ColorGroups[3].Add(Color.FromArgb(34, 4, 251));
        ColorGroups[3].Add(Color.FromArgb(34, 46, 245));
        ColorGroups[3].Add(Color.FromArgb(34, 115, 234));
        ColorGroups[3].Add(Color.FromArgb(34, 145, 243));
        ColorGroups[3].Add(Color.FromArgb(34, 117, 202));
        ColorGroups[3].Add(Color.FromArgb(34, 86, 183));
        ColorGroups[3].Add(Color.FromArgb(34, 61, 139));
        ColorGroups[3].Add(Color.FromArgb(34, 58, 103));
        ColorGroups[3].Add(Color.FromArgb(34, 40, 79));
        ColorGroups[3].Add(Color.FromArgb(34, 7, 86));
        ColorGroups[3].Add(Color.FromArgb(34, 25, 127));
        ColorGroups[3].Add(Color.FromArgb(34, 8, 176));
        ColorGroups[3].Add(Color.FromArgb(62, 95, 244));
        ColorGroups[3].Add(Color.FromArgb(62, 85, 198));
        ColorGroups[3].Add(Color.FromArgb(62, 90, 169));
        ColorGroups[3].Add(Color.FromArgb(62, 73, 144));
        ColorGroups[3].Add(Color.FromArgb(62, 38, 142));
        ColorGroups[3].Add(Color.FromArgb(62, 23, 170));
        ColorGroups[3].Add(Color.FromArgb(62, 24, 205));
        ColorGroups[3].Add(Color.FromArgb(62, 14, 237));
        ColorGroups[3].Add(Color.FromArgb(86, 10, 249));
        ColorGroups[3].Add(Color.FromArgb(86, 8, 215));
        ColorGroups[3].Add(Color.FromArgb(86, 13, 200));
        ColorGroups[3].Add(Color.FromArgb(86, 47, 202));
        ColorGroups[3].Add(Color.FromArgb(86, 82, 214));
        ColorGroups[3].Add(Color.FromArgb(86, 94, 221));
        ColorGroups[3].Add(Color.FromArgb(86, 100, 243));
        ColorGroups[3].Add(Color.FromArgb(110, 12, 243));
        ColorGroups[3].Add(Color.FromArgb(110, 47, 247));
        ColorGroups[3].Add(Color.FromArgb(110, 82, 241));
        ColorGroups[3].Add(Color.FromArgb(110, 53, 226));
        ColorGroups[3].Add(Color.FromArgb(110, 106, 234));
        ColorGroups[3].Add(Color.FromArgb(110, 89, 251));
        ColorGroups[3].Add(Color.FromArgb(135, 4, 252));

        // Index 9 is Pink.
        ColorGroups[9].Add(Color.FromArgb(255, 67, 117));
        ColorGroups[9].Add(Color.FromArgb(255, 29, 114));
        ColorGroups[9].Add(Color.FromArgb(255, 119, 109));
        ColorGroups[9].Add(Color.FromArgb(255, 133, 145));
        ColorGroups[9].Add(Color.FromArgb(255, 144, 178));
        ColorGroups[9].Add(Color.FromArgb(255, 152, 209));
        ColorGroups[9].Add(Color.FromArgb(255, 163, 237));
        ColorGroups[9].Add(Color.FromArgb(255, 189, 207));
        ColorGroups[9].Add(Color.FromArgb(255, 191, 237));
        ColorGroups[9].Add(Color.FromArgb(255, 12, 124));
        ColorGroups[9].Add(Color.FromArgb(255, 19, 163));
        ColorGroups[9].Add(Color.FromArgb(255, 27, 215));
        ColorGroups[9].Add(Color.FromArgb(255, 62, 232));
        ColorGroups[9].Add(Color.FromArgb(255, 67, 193));
        ColorGroups[9].Add(Color.FromArgb(255, 85, 151));
        ColorGroups[9].Add(Color.FromArgb(225, 28, 120));
        ColorGroups[9].Add(Color.FromArgb(225, 62, 119));
        ColorGroups[9].Add(Color.FromArgb(225, 99, 115));
        ColorGroups[9].Add(Color.FromArgb(225, 125, 135));
        ColorGroups[9].Add(Color.FromArgb(225, 132, 152));
        ColorGroups[9].Add(Color.FromArgb(225, 95, 153));
        ColorGroups[9].Add(Color.FromArgb(225, 41, 150));
        ColorGroups[9].Add(Color.FromArgb(225, 22, 160));
        ColorGroups[9].Add(Color.FromArgb(225, 13, 187));
        ColorGroups[9].Add(Color.FromArgb(225, 45, 189));
        ColorGroups[9].Add(Color.FromArgb(225, 64, 195));
        ColorGroups[9].Add(Color.FromArgb(225, 95, 193));
        ColorGroups[9].Add(Color.FromArgb(225, 135, 181));

        // Index 11 is Purple.
        ColorGroups[11].Add(Color.FromArgb(137, 9, 155));
        ColorGroups[11].Add(Color.FromArgb(137, 37, 143));
        ColorGroups[11].Add(Color.FromArgb(137, 59, 126));
        ColorGroups[11].Add(Color.FromArgb(137, 63, 174));
        ColorGroups[11].Add(Color.FromArgb(137, 81, 143));

        ColorGroups[7].Add(Color.FromArgb(201, 173, 97));
        ColorGroups[7].Add(Color.FromArgb(207, 152, 80));
        ColorGroups[7].Add(Color.FromArgb(201, 150, 98));
        ColorGroups[7].Add(Color.FromArgb(201, 170, 118));
        ColorGroups[7].Add(Color.FromArgb(201, 181, 95));
        ColorGroups[7].Add(Color.FromArgb(201, 189, 116));

        ColorGroups[5].Add(Color.FromArgb(198, 237, 160));
        ColorGroups[5].Add(Color.FromArgb(198, 239, 150));
        ColorGroups[5].Add(Color.FromArgb(198, 248, 129));
        ColorGroups[5].Add(Color.FromArgb(198, 250, 87));

        ColorGroups[7].Add(Color.FromArgb(195, 160, 82));
        ColorGroups[7].Add(Color.FromArgb(195, 173, 104));
        ColorGroups[7].Add(Color.FromArgb(195, 184, 91));
        ColorGroups[7].Add(Color.FromArgb(195, 191, 102));

        // Gray's only seed in the defaults.
        ColorGroups[2].Add(Color.FromArgb(178, 179, 154));

        ColorGroups[11].Add(Color.FromArgb(180, 37, 93));
        ColorGroups[11].Add(Color.FromArgb(180, 21, 109));
        ColorGroups[11].Add(Color.FromArgb(180, 67, 100));
        ColorGroups[11].Add(Color.FromArgb(180, 64, 121));
        ColorGroups[11].Add(Color.FromArgb(180, 86, 102));
        ColorGroups[11].Add(Color.FromArgb(180, 86, 137));
        ColorGroups[11].Add(Color.FromArgb(180, 67, 175));

        ColorGroups[5].Add(Color.FromArgb(136, 204, 143));
            
        ColorGroups[10].Add(Color.FromArgb(136, 178, 198));
        ColorGroups[10].Add(Color.FromArgb(136, 189, 191));

        ColorGroups[5].Add(Color.FromArgb(141, 204, 147));

        ColorGroups[5].Add(Color.FromArgb(162, 209, 134));
        ColorGroups[10].Add(Color.FromArgb(162, 179, 222));

        ColorGroups[5].Add(Color.FromArgb(176, 208, 105));
        ColorGroups[5].Add(Color.FromArgb(176, 252, 1));

        ColorGroups[11].Add(Color.FromArgb(176, 10, 196));
        ColorGroups[11].Add(Color.FromArgb(176, 130, 196));
        ColorGroups[11].Add(Color.FromArgb(176, 117, 220));
        ColorGroups[11].Add(Color.FromArgb(176, 147, 225));
        ColorGroups[10].Add(Color.FromArgb(176, 168, 246));
            
        ColorGroups[10].Add(Color.FromArgb(187, 180, 242));
        ColorGroups[11].Add(Color.FromArgb(187, 14, 170));
        ColorGroups[11].Add(Color.FromArgb(187, 16, 199));
        ColorGroups[11].Add(Color.FromArgb(187, 54, 224));
        ColorGroups[11].Add(Color.FromArgb(187, 85, 246));
        ColorGroups[11].Add(Color.FromArgb(187, 109, 217));
        ColorGroups[11].Add(Color.FromArgb(187, 120, 242));
        ColorGroups[11].Add(Color.FromArgb(187, 145, 217));
        ColorGroups[11].Add(Color.FromArgb(187, 143, 242));
        ColorGroups[11].Add(Color.FromArgb(187, 126, 166));

        ColorGroups[7].Add(Color.FromArgb(223, 214, 157));

        ColorGroups[8].Add(Color.FromArgb(223, 249, 97));

        ColorGroups[8].Add(Color.FromArgb(233, 245, 165));
        ColorGroups[8].Add(Color.FromArgb(233, 246, 181));

        ColorGroups[7].Add(Color.FromArgb(233, 205, 159));
    }

    /// <summary>
    /// Same path as LabelCubeSavePath. It is declared after AnalysisFolder, so its initializer sees
    /// the folder's value.
    /// </summary>
    private static readonly string LabelCubeLoadPath =
        System.IO.Path.Combine(
            AppEnvironment.ExecutableDirectory,
            AnalysisFolder, "ColorTable.bin");

    /// <summary>
    /// Same path as BaseColorsSavePath, and likewise initialized after AnalysisFolder.
    /// </summary>
    private static readonly string BaseColorsLoadPath =
        System.IO.Path.Combine(
            AppEnvironment.ExecutableDirectory,
            AnalysisFolder, "BaseColors.bin");
}
