/*
 * Drives a motion detection engine through abstract hooks that a subclass maps onto a concrete
 * detector. DetectMotion stores the incoming frame, and HasFrameData then refreshes the engine's
 * input description, re-creating the engine and re-sending zones when the frame size changes or
 * time does not advance. The engine's result info is read next, and each zone that reports a
 * result becomes a MotionMap; several maps are merged. A reference-frame buffer carried between
 * calls gives the engine its previous image.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using Gardalor;
using Gardalor.Analysis;
using System.Runtime.InteropServices;
using System.Collections.Generic;

public abstract class MotionDetectorBase2 : MotionDetectorBase {
    protected IEncodedFrame frameInfo;

    private DetectionInfo detectionInfo;
    private MDResultInfo resultInfo;
    private MDObjectInfo motionObject;
    private MDZoneDetectionInfo zoneDetectionInfo;
    private DateTime prevDetectedTimeStamp = DateTime.MinValue;

    private Int32 prevWidth;
    private Int32 prevHeight;
    private Int32 frameLength;

    private bool needFixMpeg4Problem = false;
    public const int DefaultCapacity = 10;

    /// <summary>
    /// Reference image of frameLength bytes that the engine compares the current frame against; it
    /// is refreshed from the current frame at the end of each HasFrameData call.
    /// </summary>
    private byte[] prevBGR24Frame = null;
    private byte[] prevBGR24FrameMpeg4Problem = null;
    private byte[] frameBBGGRRBytes = null;

    byte[] yCbCrFrame = null;
    int stride;

    protected abstract void OnInitPlatformSpecific();
    protected abstract void OnFinalizePlatformSpecific();
    protected abstract void OnInitEngine();
    protected abstract void OnInitDetectionInfo(ref DetectionInfo di);
    protected abstract void OnInitResultInfo(ref MDResultInfo resultInfo);
    protected abstract bool OnGetDetectionResult(ref MDObjectInfo motionObject);
    protected abstract bool OnGetZoneDetectionResult(ref MDZoneDetectionInfo zoneDetectionInfo);
    protected abstract void OnSetZoneInfo(ref MDZoneInfo zoneInfo);
    protected abstract void OnResetZonesInternalInfo();
    protected abstract void OnSetDisablingBorders(bool isDisableMoveBorders);

    public abstract void OnGetBayerFromDll(Byte[] tmpByte, Int32[] detectedArr);

    /// <summary>
    /// Read every frame by the key-frame handling in HasFrameData, but passed to the engine as
    /// isMpeg4Optimized only on reinitialization.
    /// </summary>
    public bool Mpeg4Optimized
    {
        get { return needFixMpeg4Problem; }
        set { needFixMpeg4Problem = value; }
    }

    DateTime prevMpeg4FrameDecodedTime = TimeUtils.SafeMinDate;

    /// <summary>
    /// The abstract OnInitPlatformSpecific runs from this constructor, before any derived
    /// constructor body, so overrides can rely only on field initializers.
    /// </summary>
    protected MotionDetectorBase2() {
        isMcMotionDetector = true;
        OnInitPlatformSpecific();
        detectionInfo = new DetectionInfo();
        isMcMotionDetector = true;

        isFullDecode = false;
        isPresentMV = false;

        fullAnalyzeFPS = 5;

        isNeedFullDecode = false;
    }

    protected override void FreePlatformSpecificResources() {
        OnFinalizePlatformSpecific();
    }

    protected virtual void OnCleanDetectionResult(MotionObject mo, int indx) {
    }

    protected virtual void OnCleanDetectionMap() {
    }

    protected override bool HasFrameData() {
        // Stride and Flags are used throughout as frame width and height; when no header is
        // supplied, one is built from the payload with those two values.
        frameBBGGRRBytes = frameInfo.GetPayload();
        yCbCrFrame = frameInfo.GetHeader();

        if (yCbCrFrame == null) {
            yCbCrFrame = BufferFactory.CreateBuffer(frameBBGGRRBytes, frameInfo.Stride, frameInfo.Flags);
        }

        var tt = ((IFrameHeader)frameInfo).Encoding;

        // With Mpeg4Optimized on, an MPEG-4 key frame is compared against the reference saved on
        // the previous key frame if that was under one second ago, otherwise against itself.
        // Example: key frames at 10.0 s and 10.5 s share one reference; a key frame at 11.2 s gets
        // its own pixels as reference.
        if (needFixMpeg4Problem && FrameFormatExtensions.IsMpeg4(tt) && FrameFormatExtensions.IsKeyFrame(tt) && prevBGR24Frame != null) {
            if (((IFrameHeader)frameInfo).Timestamp - prevMpeg4FrameDecodedTime < TimeSpan.FromSeconds(1)) // по тому времени
                System.Buffer.BlockCopy(prevBGR24FrameMpeg4Problem, 0, prevBGR24Frame, 0, frameLength);
            else
                System.Buffer.BlockCopy(yCbCrFrame, 0, prevBGR24Frame, 0, frameLength);
        }

        // Для первого кадра не будет prevFrame, поэтому обнуляем, чтобы не было фонового блика.
        if (frameInfo.Stride != prevWidth || frameInfo.Flags != prevHeight ||
            ((IFrameHeader)frameInfo).Timestamp <= prevDetectedTimeStamp) {
            // Очистка результатов работы.
            OnInitEngine();

            // Reached on the first frame, on a width or height change, or when the timestamp is
            // not later than the last one. OnInitEngine has just replaced the engine, so zones are
            // sent only afterwards; sent earlier, they would not reach the new engine.
            OnZonesChanged();
            prevWidth = frameInfo.Stride;
            prevHeight = frameInfo.Flags;
            // One byte per pixel: 640x480 gives 307200, the size of the reference buffer and the
            // element count of the map copies.
            frameLength = prevWidth * prevHeight;
            stride = ChartRenderer.GetStride(prevWidth, 24);

            detectionInfo.width = prevWidth;
            detectionInfo.height = prevHeight;
            detectionInfo.bgr24stride = stride;
            // fullAnalyzeFPS and the shadow, drawing, debug, full-decode and MPEG-4 settings reach
            // the engine only here, so changing them takes effect at the next reinitialization.
            detectionInfo.fullAnalyzeFPS = fullAnalyzeFPS;
            detectionInfo.isPresentMV = (isPresentMV ? 1 : 0);
            detectionInfo.isShadowDetecting = (isShadowDetecting ? 1: 0);
            detectionInfo.IsDrawMovingRects = (IsDrawMovingRects ? 1 : 0);
            detectionInfo.IsDebugWriting = (IsDebugWriting ? 1 : 0);
            detectionInfo.isFullDecode = (isFullDecode ? 1 : 0);
            detectionInfo.isNeedFullDecode = (isNeedFullDecode ? 1 : 0);
            detectionInfo.isMpeg4Optimized = (needFixMpeg4Problem ? 1 : 0);

            // Seeding the reference with the current frame makes the first comparison see no
            // difference.
            prevBGR24Frame = new byte[frameLength];
            System.Buffer.BlockCopy(yCbCrFrame, 0, prevBGR24Frame, 0, frameLength);
            OnSetDisablingBorders(isDisableMoveBorders);
        }

        prevDetectedTimeStamp = ((IFrameHeader)frameInfo).Timestamp;

        detectionInfo.timeStamp = ((IFrameHeader)frameInfo).Timestamp.ToFileTime();
        // isNeedFullDecode and isPresentMV are read back from the engine's result in DetectMotion,
        // so each frame passes on what the previous one reported.
        detectionInfo.isNeedFullDecode = (isNeedFullDecode ? 1 : 0);
        detectionInfo.isPresentMV = (isPresentMV ? 1 : 0);
        detectionInfo.isH264PartlyOptimized = (SkipNoiseFiltering ? 1 : 0);
        detectionInfo.isIndependentFrame = (((IFrameHeader)frameInfo).IsValid ? 0 : 1);

        unsafe {
            // The arrays are pinned only inside this block, so the engine must take the pointers
            // during OnInitDetectionInfo; afterwards the stored pointers may refer to moved
            // memory. Taking element 0 throws on an empty array.
            fixed (byte* ptr = &prevBGR24Frame[0],
                    ptbgr24 = &frameBBGGRRBytes[0],
                    ptyuv = &yCbCrFrame[0]) {
                detectionInfo.bgr24ForEachBlock = ptbgr24;
                detectionInfo.yCbCrForEachBlock = ptyuv;
                detectionInfo.prevGrayFrameBytes = ptr;
                detectionInfo.yCbCrLength = yCbCrFrame.Length;
                OnInitDetectionInfo(ref detectionInfo);
            }
        }

        if (needFixMpeg4Problem && FrameFormatExtensions.IsMpeg4(tt) && FrameFormatExtensions.IsKeyFrame(tt)) {
            prevBGR24FrameMpeg4Problem = new byte[prevBGR24Frame.Length];
            System.Buffer.BlockCopy(prevBGR24Frame, 0, prevBGR24FrameMpeg4Problem, 0,
                prevBGR24Frame.Length);
            prevMpeg4FrameDecodedTime = ((IFrameHeader)frameInfo).Timestamp;
        }

        System.Buffer.BlockCopy(yCbCrFrame, 0, prevBGR24Frame, 0, frameLength);
        return true;
    }

    public override MotionMap DetectMotion(IEncodedFrame frameInfo) {
        if (ZonesCount == 0)
            return null;

        lastFrameSize = frameInfo;
        this.frameInfo = frameInfo;

        Size sz = new Size(this.frameInfo.Stride, this.frameInfo.Flags);

        HasFrameData();
        OnInitResultInfo(ref resultInfo);

        isNeedFullDecode = resultInfo.IsNeedFullDecode != 0;
        isPresentMV = resultInfo.IsPresentMV != 0;

        List<MotionMap> motionMaps = new List<MotionMap>();

        // Iterates the engine's zone count, which must not exceed the zones list. Each zone's
        // pixel map is sized to the frame, and the zone becomes activeZone before its result is
        // requested; zones whose result call fails add no map.
        for (int i = 0; i < resultInfo.mdZonesCount; i++) {
            zones[i].InitPixelMap(this.frameInfo.Stride, this.frameInfo.Flags);
            activeZone = zones[i];

            if (OnGetZoneDetectionResult(ref zoneDetectionInfo)) {
                MotionMap mm = GetMotionMapForZone();
                motionMaps.Add(mm);
            }
        }

        // Все что нашли. 
        if (ZonesCount == 0 || motionMaps.Count == 0)
            return null;

        // OnCleanDetectionMap is reached only on this path, not when null is returned.
        MotionMap rslt = motionMaps.Count == 1 ?
            motionMaps[0] :
            MergeMotionMaps(motionMaps, sz);

        OnCleanDetectionMap();

        return rslt;
    }

    private unsafe MotionMap GetMotionMapForZone() {
        var shortAMap = new short[prevHeight, prevWidth];

        if (zoneDetectionInfo.motionBlocks != null) {
            fixed (short* ptr = &shortAMap[0, 0]) {
                IntPtr smptr = (IntPtr)ptr;
                IntPtr dmptr = (IntPtr)zoneDetectionInfo.motionBlocks;

                int size = frameLength * Marshal.SizeOf(typeof(Int16));
                // In both CopyBuffer calls the native buffer is the first argument and the managed
                // array the second; the size is in bytes, frameLength elements times the element
                // size.
                FenverelImports.CopyBuffer(dmptr, smptr, size);
            }
        }

        List<MotionObject> objects = new List<MotionObject>();

        // A failed fetch is skipped, while the index passed to OnCleanDetectionResult stays
        // 1-based on the loop counter, so the numbers can have gaps.
        for (int i = 0; i < zoneDetectionInfo.motionObjectsCount; i++) {
            if (OnGetDetectionResult(ref motionObject)) {
                short[] x = new short[motionObject.motionLenght];
                short[] y = new short[motionObject.motionLenght];

                Marshal.Copy((IntPtr)motionObject.motionX, x, 0, (int)motionObject.motionLenght);
                Marshal.Copy((IntPtr)motionObject.motionY, y, 0, (int)motionObject.motionLenght);

                MotionObject mo = new MotionObject(x, y, (short)prevWidth, (short)prevHeight);
                OnCleanDetectionResult(mo, i + 1);
                objects.Add(mo);
            }
        }

        // Все что нашли.    
        var mm = new MotionMap(shortAMap, objects);
        // The color map is copied only when both shadow detection and moving-rectangle drawing are
        // on.
        if ((IsShadowDetecting) && (IsDrawMovingRects)) {
            mm.ColorMap = new byte[frameLength];

            fixed (byte* ptr = &mm.ColorMap[0]) {
                IntPtr dmptr = (IntPtr)ptr;
                IntPtr smptr = (IntPtr)zoneDetectionInfo.colormap;

                int size = frameLength * Marshal.SizeOf(typeof(Byte));
                FenverelImports.CopyBuffer(smptr, dmptr, size);
            }
        }

        return mm;
    }

    protected override unsafe void OnZonesChanged() {
        OnResetZonesInternalInfo();
        // After the engine's zone state is cleared, each zone's Map is pinned only for its own
        // OnSetZoneInfo call.
        foreach (var zone in zones) {
            MDZoneInfo zoneInfo = new MDZoneInfo();
            fixed (byte* sptr = &zone.Map[0, 0]) {
                zoneInfo.map = sptr;
                zoneInfo.mapHeight = zone.MapHeight;
                zoneInfo.mapWidth = zone.MapWidth;
                zoneInfo.minObjHeight = zone.MinObjHeight;
                zoneInfo.minObjWidth = zone.MinObjWidth;
                zoneInfo.noiseLevel = zone.NoiseLevel;
                OnSetZoneInfo(ref zoneInfo);
            }
        }
    }

    public override BackgroundImage GetBackgroundImage() {
        int width = frameInfo.Stride;
        int height = frameInfo.Flags;
        int pixels = width * height;
        byte[] bgr = new byte[3 * pixels];
        int[] detected = new int[pixels];
        // Relies on frameInfo from the last DetectMotion call; the subclass fills 3 bytes per
        // pixel plus one value per pixel, where nonzero marks foreground.
        OnGetBayerFromDll(bgr, detected);
        bool[] foreground = new bool[pixels];
        for (int i = 0; i < pixels; i++) {
            foreground[i] = detected[i] != 0;
        }
        return MotionDetectorBase.CreateBackgroundImage(width, height, bgr, foreground);
    }
}
