using System;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Threading;
using Gardalor;

/// <summary>
/// Delay abstraction so code that waits can swap the real timing in tests; DelayAsync returns a
/// configured awaitable.
/// </summary>
public interface ITaskDelayer
{
    System.Runtime.CompilerServices.ConfiguredTaskAwaitable DelayAsync(int millisecondsTimeout);
    void Sleep(int millisecondsTimeout);
}

internal interface IErrorObserver
{
    void OnError(Exception ex);
    void OnRecovered();
}

/// <summary>
/// Marshals callbacks onto a UI synchronization context; Send follows SendOrPostCallback and
/// SynchronizationContext.Send semantics.
/// </summary>
public interface IUiSynchronizer
{
    void Start();
    void Start(string serverName);
    void Shutdown();
    void Send(SendOrPostCallback action, object state);
}

/// <summary>
/// P/Invoke into the native library around an FFmpeg swscale context; every entry point uses the
/// Cdecl calling convention.
/// </summary>
internal static class NativeColorConvertor
{
    /// <summary>
    /// The bare name lets the loader add the platform extension and search the usual DLL paths.
    /// </summary>
    private const string LibraryName = "McLibav";

    /// <summary>
    /// The context pointer is passed by ref so native code can write the created handle back; each
    /// created context must be released through FreeColorConvertor.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 CreateColorConvertor(ref IntPtr ptrSwsContext, Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat srcFfmpegFmt, Int32 srcWidth, Int32 srcHeight,
        Gardalor.PlatformInvoke.FFmpeg.FFmpegPixelFormat dstFfmpegFmt, Int32 dstWidth, Int32 dstHeight, Gardalor.PlatformInvoke.FFmpeg.SwsFlags flags);

    /// <summary>
    /// Strides are in bytes per row and may be larger than width times bytes per pixel because of
    /// row padding.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 Convert(ref IntPtr ptrSwsContext, IntPtr intPtrFrom, UInt32 srcStride, IntPtr intPtrTo, UInt32 destStride);

    /// <summary>
    /// The pointer is passed by ref so native code can update it when the context is freed.
    /// </summary>
    [System.Runtime.InteropServices.DllImport(LibraryName, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern Int32 FreeColorConvertor(ref IntPtr ptrSwsContext);
}

/// <summary>
/// Colour value together with a region rectangle and a stride; IsValid tells whether the sample
/// holds data.
/// </summary>
public struct PixelSample
{
    public Byte Red;
    public Byte Green;
    public Byte Blue;

    public Double X;
    public Double Y;
    public Double Width;
    public Double Height;

    public Int32 Stride;
    public Boolean IsValid;
}

/// <summary>
/// Server self-update: begins from a local package file, reports state and status text, and can
/// cancel the update or restart afterwards.
/// </summary>
public interface IServerUpdateService2 : IService
{
    void BeginUpdate(string localFilePath);
    Gardalor.ServerUpdate.ServerUpdateInfo GetUpdateInfo();
    Gardalor.ServerUpdate.ServerUpdateStates ServerUpdateState { get; }
    string StatusText { get; }
    void SetUpdateState(Gardalor.ServerUpdate.ServerUpdateStates newState);
    void CancelUpdate();
    void RestartAfterUpdate();
}
