/*
 * Value key combining stream resolutions, a rotation Bounds and a GPU-decoding flag. Equality and
 * hashing cover all three, so it can serve as a dictionary or set key.
 */
using System;
using Gardalor;

public class StreamResolutionKey : IEquatable<StreamResolutionKey>
{
    private readonly CameraStreamResolutions<Int32Size> _resolutions;
    private readonly Bounds _rotation;
    private readonly bool _disableGpuDecoding;

    /// <summary>
    /// Pairs an empty size with the default rotation and GPU decoding allowed.
    /// </summary>
    public static StreamResolutionKey Empty =
        new StreamResolutionKey(new CameraStreamResolutions<Int32Size>(Int32Size.Empty), Bounds.CreateDefault(), false);

    public CameraStreamResolutions<Int32Size> Resolutions { get { return _resolutions; } }
    
    public Bounds Rotation { get { return _rotation; } }

    public bool DisableGpuDecoding { get { return _disableGpuDecoding; } }

    public StreamResolutionKey(CameraStreamResolutions<Int32Size> resolutions, Bounds rotation,
       bool disableGpuDecoding)
    {
        _resolutions = resolutions;
        _rotation = rotation;
        _disableGpuDecoding = disableGpuDecoding;
    }

    public bool Equals(StreamResolutionKey other)
    {
        if (other == null)
            return false;

        if (!other.Resolutions.Equals(Resolutions))
            return false;

        if (Bounds.AreDifferent(other.Rotation, Rotation))
            return false;

        if (other.DisableGpuDecoding != DisableGpuDecoding)
            return false;

        return true;
    }

    public override bool Equals(object obj)
    {
        // Object equality goes through Equals4, which rejects null and other types before the
        // typed comparison.
        return Equals4(obj);
    }

    public override int GetHashCode()
    {
        return GetHashCode2();
    }

    public bool Equals4(object obj)
    {
        StreamResolutionKey other = obj as StreamResolutionKey;
        if (other == null)
            return false;
        return Equals(other);
    }

    public int GetHashCode2()
    {
        // XOR of the three hashes. Boolean hashes to 1 or 0, so the GPU flag only flips the lowest
        // bit, and keys differing only in that flag still get different hashes.
        return Resolutions.GetHashCode() ^ Rotation.GetHashCode() ^ DisableGpuDecoding.GetHashCode();
    }
}
