/*
 * Wraps a native motion detector library through P/Invoke and supplies the shared frame pipeline
 * for managed detectors. ProcessFrame sizes every zone's pixel map from the frame and lets the
 * derived class analyse each zone through ProcessZone. It keeps only the zone maps that contain
 * objects, then returns the map directly for a single zone or merges several maps into one
 * labelled map. Derived classes also use RemoveSmallObjects to drop undersized objects from a
 * label buffer and renumber the rest, and CreateBackgroundImage to wrap raw background bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using Gardalor;
using Gardalor.Analysis;

public class MotionDetectorNative
{
    #region PInvokeImports
    /// <summary>
    /// Every import below binds to this native library with the cdecl calling convention, and most
    /// of them take the detector handle by reference.
    /// </summary>
    private const String DllName = "MotionDetector";
    [DllImport(DllName, EntryPoint = "h16", CallingConvention = CallingConvention.Cdecl)]
    public static extern MDErrorCode Initialize();

    [DllImport(DllName, EntryPoint = "h15", CallingConvention = CallingConvention.Cdecl)]
    public static extern MDErrorCode CreateDetector(ref IntPtr handle);

    [DllImport(DllName, EntryPoint = "h14", CallingConvention = CallingConvention.Cdecl)]
    public static extern void DestroyDetector(ref IntPtr handle);

    [DllImport(DllName, EntryPoint = "h13", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetDetectionInfo(ref IntPtr handle, ref DetectionInfo info);

    [DllImport(DllName, EntryPoint = "h12", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetZoneInfo(ref IntPtr handle, ref MDZoneInfo info);

    [DllImport(DllName, EntryPoint = "h11", CallingConvention = CallingConvention.Cdecl)]
    public static extern void ResetDetector(ref IntPtr handle);

    [DllImport(DllName, EntryPoint = "h17", CallingConvention = CallingConvention.Cdecl)]
    public static extern MDErrorCode GetResultInfo(ref IntPtr handle, ref MDResultInfo info);

    [DllImport(DllName, EntryPoint = "h18", CallingConvention = CallingConvention.Cdecl)]
    public static extern MDErrorCode GetObjectInfo(ref IntPtr handle, ref MDObjectInfo info);

    [DllImport(DllName, EntryPoint = "h19", CallingConvention = CallingConvention.Cdecl)]
    public static extern MDErrorCode GetZoneDetectionInfo(ref IntPtr handle, ref MDZoneDetectionInfo info);

    [DllImport(DllName, EntryPoint = "h20", CallingConvention = CallingConvention.Cdecl)]
    public static extern void CopyBuffer(
        IntPtr destination, IntPtr source, int length);

    [DllImport(DllName, EntryPoint = "h33", CallingConvention = CallingConvention.Cdecl)]
    public static unsafe extern void GetBackgroundData(ref IntPtr handle, Byte* background, Int32* isBackground);

    [DllImport(DllName, EntryPoint = "h35", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetEnabled(ref IntPtr handle, Boolean enabled);

    [DllImport(DllName, EntryPoint = "h34", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetFrameSize(ref IntPtr handle, Int32 width, Int32 height);
    #endregion
}

public abstract class MotionDetectorBase : MotionDetector
{
    protected MDZone activeZone = null;
    public bool SkipNoiseFiltering = false;
    public bool IsDebugMode = false;

    /// <summary>
    /// Holds the most recent frame passed to ProcessFrame; it is stored once zones exist and before
    /// the frame-data check.
    /// </summary>
    protected IEncodedFrame lastFrameSize = null;

    public MotionDetectorBase()
        : base()
    {
        isMcMotionDetector = true;
    }
    
    // actual processing code of derived classes
    // zone must have a pixel map already
    protected abstract MotionMap ProcessZone(
        int zoneIndex);

    protected abstract Boolean HasFrameData();

    public abstract BackgroundImage GetBackgroundImage();

    public virtual MotionMap ProcessFrame(
        IEncodedFrame encodedFrame)
    {
        IEncodedFrame frame = 
            encodedFrame as IEncodedFrame;
        // The frame's Width is used as the map width and its Height as the map height, so each
        // zone pixel map is sized from these two values.
        Size size = new Size(frame.Width,
            frame.Height);
        // With no zones, null is returned before the frame is remembered.
        if (ZonesCount == 0)
        {
            return null;
        }

        lastFrameSize = encodedFrame;

        MotionMap result;
        // A null return here, or further down, also skips OnMotionMapReady, so the hook fires only
        // for frames that produce motion.
        if (!HasFrameData())
        {
            return null;
        }
        List<MotionMap> zoneResults = new List<MotionMap>();
        for (int i = 0; i < ZonesCount; i++)
        {
            // The pixel map must be sized before ProcessZone runs, because RemoveSmallObjects
            // derives its minimum sizes from that map.
            zones[i].InitPixelMap(size.Width, size.Height);
            MotionMap zr = ProcessZone(i);
            // Zone maps without objects are dropped, so a frame with motion in no zone yields
            // null.
            if (zr.MotionObjectsCount > 0)
            {
                zoneResults.Add(zr);
            }
        }
        if (ZonesCount == 0) return null;
        if (zoneResults.Count == 0) return null;
        // A single-zone detector returns its map as it is; with several zones the maps are merged
        // even when only one has objects, so labels are rebuilt over the full frame size.
        if (ZonesCount == 1)
        {
            result = zoneResults[0];
        }
        else
        {
            result = MergeMotionMaps(
                zoneResults, size);
        }
        OnMotionMapReady(result);
        return result;
    }

    protected virtual void OnMotionMapReady(
        MotionMap mm)
    {
    }

    // public set/get member functions for derived classes

    public float GetNoiseLevel()
    {
        // A value of -1 signals that no zone exists; otherwise the first zone's level stands for
        // all zones, which SetNoiseLevel keeps equal.
        return (zones == null || zones.Count == 0) ? -1f : zones[0].NoiseLevel;
    }

    public void SetNoiseLevel(float level)
    {
        // Values outside 0 to 1 are ignored without changing any zone, and so is NaN, because
        // every comparison with it is false.
        if (!((level >= 0) && (level <= 1))) return;
        foreach (MDZone z in zones)
        {
            z.NoiseLevel = level;
        }
    }

    // utility functions for derived classes

    protected unsafe MotionMap MergeMotionMaps(
        List<MotionMap> maps, Size size)
    {
        List<MotionObject> objects = new List<MotionObject>();
        for (int i = 0; i < maps.Count; i++)
        {
            MotionMap motionMap = maps[i];
            int objectCount = motionMap.MotionObjectsCount;
            List<MotionObject> motionObjects = motionMap.motionObjects;
            for (int j = 0; j < objectCount; j++)
            {
                objects.Add(motionObjects[j]);
            }
        }

        // Full passes repeat until one of them finds nothing to merge, because a grown object can
        // now touch objects it was already compared against while its box was smaller.
        bool merged;
        do
        {
            merged = false;
            for (int k = objects.Count - 1; k > 0; k--)
            {
                for (int l = 0; l < k; l++)
                {
                    MotionObject motionObject = objects[k];
                    MotionObject other = objects[l];

                    // Boxes count as touching when they overlap or lie within one pixel of each
                    // other: if other spans x 10 to 20 and the current object starts at x 21, then
                    // 20 + 1 >= 21 holds, and the same test runs on y.
                    if (other.MaxX + 1 >= motionObject.MinX &&
                        other.MinX - 1 <= motionObject.MaxX &&
                        other.MaxY + 1 >= motionObject.MinY &&
                        other.MinY - 1 <= motionObject.MaxY)
                    {
                        other.AddMotionPixels(motionObject.motionX, motionObject.motionY);
                        // The later object at index k is absorbed into the earlier one and
                        // removed, and break moves on to the next k; k stays inside the shrunken
                        // list because only index k was removed and k then decreases.
                        objects.Remove(motionObject);
                        merged = true;
                        break;
                    }
                }
            }
        } while (merged);

        int width = size.Width;
        // The label buffer is indexed [row, column], and 0 means no motion; object n is written as
        // n + 1, so labels match list positions. Every pixel coordinate must lie inside size.
        short[,] motionPixels = new short[size.Height, width];
        fixed (short* ptr = &motionPixels[0, 0])
        {
            for (int m = objects.Count, n = 0; n < m; n++)
            {
                MotionObject current = objects[n];
                int pixelCount = current.ObjectPixelsCount;
                short[] xs = current.motionX;
                short[] ys = current.motionY;
                for (int p = 0; p < pixelCount; p++)
                {
                    ptr[ys[p] * width + xs[p]] = (short)(n + 1);
                }
            }
        }
        return new MotionMap(motionPixels, objects);
    }

    protected unsafe void RemoveSmallObjects(List<MotionObject> lst, short* gmp, 
        int stride, MDZone zone)
    {
        // A zone with both minimum sizes at zero keeps every object and leaves the buffer
        // untouched.
        if ((zone.MinObjWidth == 0f) && (zone.MinObjHeight == 0f))
        {
            return;
        }
        // The minimums are fractions of the zone's pixel map, where GetLength(1) is its width and
        // GetLength(0) its height; for example, 0.05 on a 640-wide map gives 32 pixels.
        int minWidth = (int)(zone.MinObjWidth * zone.pixelMap.GetLength(1));
        int minHeight = (int)(zone.MinObjHeight * zone.pixelMap.GetLength(0));
        int firstRemoved = lst.Count;
        int rowStride = stride;
        // The loop walks backwards so that RemoveAt does not shift objects not yet visited; each
        // removed object's pixels are cleared to 0, and firstRemoved ends at the lowest removed
        // index.
        for (int i = lst.Count - 1; i >= 0; i--)
        {
            MotionObject motionObject = lst[i];
            short[] xs = motionObject.motionX;
            short[] ys = motionObject.motionY;
            if ((motionObject.ObjectWidth < minWidth) || (motionObject.ObjectHeight < minHeight))
            {
                int pixelCount = motionObject.ObjectPixelsCount;
                for (int j = 0; j < pixelCount; j++)
                {
                    gmp[ys[j] * rowStride + xs[j]] = 0;
                }
                lst.RemoveAt(i);
                firstRemoved = i;
            }
        }
        // Objects from firstRemoved on have moved down in the list, so their pixels are relabelled
        // i + 1 to keep each label equal to its position + 1; earlier objects keep their labels,
        // and when nothing was removed this loop does not run.
        for (int i = firstRemoved; i < lst.Count; i++)
        {
            MotionObject motionObject = lst[i];
            int pixelCount = motionObject.ObjectPixelsCount;
            for (int j = 0; j < pixelCount; j++)
            {
                gmp[motionObject.motionY[j] * rowStride + motionObject.motionX[j]] = (short)(i + 1);
            }
        }
    }

    public static BackgroundImage CreateBackgroundImage(int width, int height, byte[] background, Boolean[] isBackground)
    {
        // The image uses 24 bits per pixel with a row stride of width * 3 bytes, so background
        // needs width * 3 bytes per row (1920 for width 640) with no row padding.
        ImageData backgroundImage = new ImageData(width, height, background, DateTime.Now, 24, width * 3);
        return new BackgroundImage {
            Background = backgroundImage,
            IsBackground = isBackground
        };
    }
}
