/*
 * Binds the abstract detector hooks to FenverelImports native calls that all share one engine
 * handle. The handle is created on each engine reinitialization, which destroys any earlier one,
 * and is destroyed when platform resources are freed. Zone, reset and border calls are skipped
 * while no handle exists.
 */
using System;
using System.Windows.Forms;
using Gardalor;
using Gardalor.Analysis;
using System.Runtime.InteropServices;

public class NativeMotionDetectorPlugin : MotionDetectorBase2, IPlugin {

    protected override void OnInitPlatformSpecific() {
        try {
            FenverelImports.Initialize();
        } catch (Exception) {
            throw;
        }
    }

    protected override void OnFinalizePlatformSpecific() {
        if (HandleDetectionInfoPtr != IntPtr.Zero) {
            FenverelImports.DestroyDetector(ref HandleDetectionInfoPtr);
        }
    }
    /// <summary>
    /// Zero until OnInitEngine first succeeds; each call below passes it by reference.
    /// </summary>
    private IntPtr HandleDetectionInfoPtr = IntPtr.Zero;

    protected override void OnInitEngine() {
        try {
            if (HandleDetectionInfoPtr != IntPtr.Zero)
                FenverelImports.DestroyDetector(ref HandleDetectionInfoPtr);
            // Destroying first keeps one live engine per instance; any creation result other than
            // NoError becomes an ApplicationException.
            if (FenverelImports.CreateDetectionInfo(ref HandleDetectionInfoPtr) != MDErrorCode.NoError)
                throw new ApplicationException();
        } catch (Exception) {
            throw;
        }
    }

    protected override void OnInitDetectionInfo(ref DetectionInfo detectionInfo) {
        FenverelImports.SetDetectionInfo(ref HandleDetectionInfoPtr, ref detectionInfo);
    }

    protected override void OnInitResultInfo(ref MDResultInfo resultInfo) {
		// Only ErrorOnFenverelMD is treated as failure; any other code returns normally.
		if (FenverelImports.GetResultInfo(ref HandleDetectionInfoPtr, ref resultInfo) == MDErrorCode.ErrorOnFenverelMD) {
			throw new ApplicationException();
		}
    }

    /// <summary>
    /// Returns true only on NoError, which the base class uses to skip a zone or an object.
    /// </summary>
    protected override bool OnGetZoneDetectionResult(ref MDZoneDetectionInfo zoneDetectionInfo) {
        return FenverelImports.GetZoneDetectionInfo(ref HandleDetectionInfoPtr, ref zoneDetectionInfo) == MDErrorCode.NoError;
    }

    protected override bool OnGetDetectionResult(ref MDObjectInfo motionObject) {
        return FenverelImports.GetObjectInfo(ref HandleDetectionInfoPtr, ref motionObject) == MDErrorCode.NoError;
    }

    protected override void OnSetZoneInfo(ref MDZoneInfo zoneInfo) {
        if (HandleDetectionInfoPtr != IntPtr.Zero)
            FenverelImports.SetZoneInfo(ref HandleDetectionInfoPtr, ref zoneInfo);
    }

    protected override void OnResetZonesInternalInfo() {
        if (HandleDetectionInfoPtr != IntPtr.Zero)
            FenverelImports.ResetDetector(ref HandleDetectionInfoPtr);
    }

    /// <summary>
    /// The base class's isDisableMoveBorders value is passed to SetEnabled unchanged.
    /// </summary>
    protected override void OnSetDisablingBorders(bool isDisableMoveBorders) {
        if (HandleDetectionInfoPtr != IntPtr.Zero)
            FenverelImports.SetEnabled(ref HandleDetectionInfoPtr, isDisableMoveBorders);
    }

    /// <summary>
    /// Pins both arrays only for the RunMove call; each must have at least one element, since
    /// element 0 is taken.
    /// </summary>
    public override unsafe void OnGetBayerFromDll(Byte[] tmpByte, Int32[] detectedArr) {
        fixed (byte* bts = &tmpByte[0]) {
            fixed (int* ints = &detectedArr[0]) {
                FenverelImports.RunMove(ref HandleDetectionInfoPtr, bts, ints);
            }
        }
    }

    public Guid Id {
        get {
            return new Guid("6CE5EC88-B59D-4284-8CEC-97FA85CF09D1");
        }
    }

    public string Name {
        get { return "MelneDor Motion Detector CPP"; }
    }


    public string ShortName
    {
        get {
            return "MelneDor";
        }
    }




    public void Initialize(IPluginHost host) {
    }
}
