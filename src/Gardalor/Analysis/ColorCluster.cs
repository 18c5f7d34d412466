/*
 * Holds the statistics of one color cluster tied to a motion object index: pixel-space centroid
 * and mean color, the metric-coordinate counterparts, per-channel minimum and maximum, hue spot
 * centers and optional texture parameters. Serialize writes a subset of these as a length-prefixed
 * binary record. Deserialize reads the same fields back from the payload bytes and then derives
 * the HSV values and grey flag from the mean color. The copy constructor duplicates the numeric
 * state and the old pixel coordinate arrays into new arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

namespace Gardalor.Analysis
{
    /// <summary>
    /// This class describes the cluster attributes.
    /// </summary>
    [Serializable]
    public class ColorCluster
    {
        /// <summary>
        /// Hue indices run from 0 to 5, and HueCount sizes ColorSpotCenters, so there is one spot
        /// center per index.
        /// </summary>
        public const int RED = 0;
        public const int BROWN = 1;
        public const int YELLOW = 2;
        public const int GREEN = 3;
        public const int BLUE = 4;
        public const int VIOLET = 5;
        public const int HueCount = 6;

        public ClusterColor Color;
        public ColorClassification Hue;

        public int objix;      // motion object index

        // average color in pixel coordinates
        public double rc;
        public double gc;
        public double bc;

        public double x;       // x-coordinate of the center of gravity in pixels
        public double y;       // y-coordinate of the center of gravity in pixels
        public double r;       // average red component
        public double g;       // average green component
        public double b;       // average blue component

        public double rad;     // radial distance from the center of gravity

        // the same in metric coordinates
        public double sx;
        public double sy;
        public double sr;
        public double sg;
        public double sb;
        public double sr2;
        public double sg2;
        public double sb2;
        public double sn;
        public double srad;

        public double sh;      // HSV color representation
        public double ss;
        public double sv;
        public bool isgrey;

        public double ymin;
        public double ymax;
        public double rMin;
        public double gMin;
        public double bMin;
        public double rMax;
        public double gMax;
        public double bMax;
        public double dy_del_dx;
        public double x1;
        public double y1;
        public double r1;
        public double g1;
        public double b1;
        public double rad1;

        // cluster activity flag
        public bool active;

        // neighbouring zone left and right from the center of gravity in pixels
        public int mrg;

        // the list of cluster coordinates
        public List<PixelPoint> clpix;
        public int clpixPos0;
        public double clpixXMin;
        public double clpixXMax;
        public double clpixYMin;
        public double clpixYMax;
        /// <summary>
        /// Capacity of old_clpixX and old_clpixY; the copy constructor allocates and copies exactly
        /// this many ints for each.
        /// </summary>
        public const int maxclpix = 50000;

        // color space
        public byte BaseColorNum;
        public Color Maxclustercolor;
        public double[] inputTextureParams;
        public double[] outputTextureParams;
        /// <summary>
        /// One entry per hue index; Serialize and Deserialize always move all HueCount entries,
        /// each as an X double followed by a Y double.
        /// </summary>
        public PointD[] ColorSpotCenters = new PointD[HueCount];

        // Cluster coordinate arrays
        public int old_n;
        public int[] old_clpixX;
        public int[] old_clpixY;

        // constructors+initializers
        public ColorCluster()
        {
            // Only the list is created here; the old_clpix arrays and texture parameter arrays
            // stay null.
            clpix = new List<PixelPoint>();
        }

        /// <summary>
        /// Chains to the parameterless constructor so clpix exists before the flag and index are
        /// set.
        /// </summary>
        public ColorCluster(bool active, int objix)
            : this()
        {
            this.active = active;
            this.objix = objix;
        }

        // copy constructor
        public ColorCluster(ColorCluster cl)
        {
            // This constructor does not chain to this(), so clpix, Hue, the HSV fields, isgrey,
            // the texture arrays and any field not assigned below keep their default values in the
            // copy.
            sr2 = cl.sr2;
            sg2 = cl.sg2;
            sb2 = cl.sb2;
            ymin = cl.ymin;
            ymax = cl.ymax;
            rMin = cl.rMin;
            gMin = cl.gMin;
            bMin = cl.bMin;
            rMax = cl.rMax;
            gMax = cl.gMax;
            bMax = cl.bMax;
            dy_del_dx = cl.dy_del_dx;
            objix = cl.objix;
            x = cl.x;
            y = cl.y;
            r = cl.r;
            g = cl.g;
            b = cl.b;
            old_n = cl.old_n;
            rad = cl.rad;
            sx = cl.sx;
            sy = cl.sy;
            sr = cl.sr;
            sg = cl.sg;
            sb = cl.sb;
            sn = cl.sn;
            srad = cl.srad;
            active = cl.active;
            mrg = cl.mrg;
            // Both source arrays must hold at least maxclpix ints, since BlockCopy copies maxclpix
            // * 4 bytes (4 bytes per int, 200000 bytes each) and throws if the source is shorter.
            old_clpixX = new int[ColorCluster.maxclpix];
            old_clpixY = new int[ColorCluster.maxclpix];
            System.Buffer.BlockCopy(cl.old_clpixX, 0, old_clpixX, 0, ColorCluster.maxclpix * 4);
            System.Buffer.BlockCopy(cl.old_clpixY, 0, old_clpixY, 0, ColorCluster.maxclpix * 4);
            Color = cl.Color;
            ColorSpotCenters = new PointD[HueCount];
            // A new array keeps the copy's spot-center slots separate from the source's array.
            Array.Copy(cl.ColorSpotCenters, ColorSpotCenters, HueCount);
        }

        // metadata support
        public void Deserialize(byte[] bytes)
        {
            // bytes must start directly at sx, because the 4-byte length prefix that Serialize
            // writes is not read here; the field order below mirrors Serialize, and changing
            // either side alone breaks round trips.
            try
            {
                using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
                {
                    sx = br.ReadDouble();
                    sy = br.ReadDouble();
                    sr = br.ReadDouble();
                    sg = br.ReadDouble();
                    sb = br.ReadDouble();
                    sn = br.ReadDouble();
                    srad = br.ReadDouble();
                    ymin = br.ReadDouble();
                    ymax = br.ReadDouble();
                    dy_del_dx = br.ReadDouble();
                    rMin = br.ReadDouble();
                    gMin = br.ReadDouble();
                    bMin = br.ReadDouble();
                    rMax = br.ReadDouble();
                    gMax = br.ReadDouble();
                    bMax = br.ReadDouble();
                    // HSV and isgrey are not stored in the record; they are recomputed from the
                    // mean color after truncation to bytes.
                    ColorConverter.
                        RgbToHsv((byte)sr, (byte)sg, (byte)sb,
                        out sh, out ss, out sv
                        );
                    isgrey = ColorClassifier.IsGrey((byte)sr, (byte)sg, (byte)sb);
                    Color = (ClusterColor)br.ReadInt32();
                    for (int i = 0; i < HueCount; i++)
                    {
                        ColorSpotCenters[i].X = br.ReadDouble();
                        ColorSpotCenters[i].Y = br.ReadDouble();
                    }

                    // The texture block is optional and is read only when bytes remain after the
                    // spot centers, matching Serialize, which writes it only when
                    // inputTextureParams is non-null.
                    if (br.BaseStream.Position < br.BaseStream.Length)
                    {
                        int cnt = br.ReadInt32();
                        inputTextureParams = new double[cnt];
                        for (int i = 0; i < cnt; i++)
                            inputTextureParams[i] = br.ReadDouble();
                        cnt = br.ReadInt32();
                        outputTextureParams = new double[cnt];
                        for (int i = 0; i < cnt; i++)
                            outputTextureParams[i] = br.ReadDouble();
                    }
                }
            }
            catch (Exception ex)
            {
                // A truncated or malformed buffer ends up here: the numeric statistics are reset
                // to zero, while Color, the spot centers and the HSV values keep whatever was
                // assigned before the failure.
                sx = sy = sr = sg = sb = sn = srad = ymin = ymax = dy_del_dx =
                    rMin = gMin = bMin = rMax = gMax = bMax = 0;
                LogHost.LogException(ex, "");
            }
        }

        public void Serialize(BinaryWriter bw)
        {
            // Remembers where the record starts so the 4-byte placeholder can be patched with the
            // payload length afterwards; the stream must therefore be seekable.
            long posStart = bw.BaseStream.Position;
            bw.Write(0); // placeholder for length
            bw.Write(sx);
            bw.Write(sy);
            bw.Write(sr);
            bw.Write(sg);
            bw.Write(sb);
            bw.Write(sn);
            bw.Write(srad);
            bw.Write(ymin);
            bw.Write(ymax);
            bw.Write(dy_del_dx);
            bw.Write(rMin);
            bw.Write(gMin);
            bw.Write(bMin);
            bw.Write(rMax);
            bw.Write(gMax);
            bw.Write(bMax);
            bw.Write((int)Color);
            for (int i = 0; i < HueCount; i++)
            {
                bw.Write(ColorSpotCenters[i].X);
                bw.Write(ColorSpotCenters[i].Y);
            }
            // When inputTextureParams is set, outputTextureParams must be set as well, since both
            // counts are always written together.
            if (inputTextureParams != null)
            {
                bw.Write(inputTextureParams.Length);
                for (int i = 0; i < inputTextureParams.Length; i++)
                    bw.Write(inputTextureParams[i]);
                bw.Write(outputTextureParams.Length);
                for (int i = 0; i < outputTextureParams.Length; i++)
                    bw.Write(outputTextureParams[i]);
            }
            // Without texture data the payload is 16 doubles, one int and 12 doubles: 128 + 4 + 96
            // = 228 bytes, so 228 is patched into the prefix.
            long posEnd = bw.BaseStream.Position;
            bw.BaseStream.Position = posStart;
            bw.Write((int)(posEnd - posStart - 4)); // actual length
            // Moves back to the end of the stream so the next write appends after this record
            // instead of overwriting it.
            bw.BaseStream.Position = bw.BaseStream.Seek(0, SeekOrigin.End);
        }
    }
}
