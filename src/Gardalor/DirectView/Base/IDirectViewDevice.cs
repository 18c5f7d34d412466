/*
 * DirectView resources that carry native handles: devices and GPU resources expose a ComPointer,
 * and windows expose a Handle.
 */
using Gardalor.Gpu.Processing;
using System;

namespace Gardalor.DirectView.Base
{
    public interface IDirectViewDevice : IDisposable, IDirectViewResource
    {
        IntPtr ComPointer { get; }
    }

    /// <summary>
    /// A buffer is itself an IDirectViewDevice, so it has its own ComPointer besides its Owner
    /// device, Width and Height.
    /// </summary>
    public interface IDirectViewDeviceBuffer : IDisposable, IDirectViewResource, IDirectViewDevice
    {
        IDirectViewDevice Owner { get; }
        int Width { get; }
        int Height { get; }
    }

    public interface IDirectViewResourceGpu : IDisposable, IDirectViewResource
    {
        IntPtr ComPointer { get; }
    }

    public interface IDirectViewWindow : IDirectViewResource
    {
        IntPtr Handle { get; }
    }
}
