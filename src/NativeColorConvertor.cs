using System;
using System.Runtime.InteropServices;
using Gardalor.PlatformInvoke.FFmpeg;

/// <summary>
/// Конвертирует цветовые форматы кадров c помощью средств ffmpeg
/// </summary>
/// <remarks>
/// Порядок вызова методов:
/// +   CreateColorConvertor()
///     +   Convert()
/// +   FreeColorConvertor()
/// </remarks>
internal static class NativeColorConvertor
{
    /// <summary>
    /// Имя библиотеки.
    /// </summary>
    private const string LibraryName = "McLibav";


    /// <summary>
    /// Создает необходимый конвертер.
    /// 
    /// Параметры источника и цели заданы напрямую, без использования 
    /// структуры AVPicture, чтобы исключить зависимость от конкретных
    /// версий FFmpeg.
    /// 
    /// В зависимости от флагов и параметров картинок будет создан оптимальный конвертер.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int CreateColorConvertor(ref nint converter,
        FFmpegPixelFormat srcFormat, int srcWidth, int srcHeight,
        FFmpegPixelFormat dstFormat, int dstWidth, int dstHeight, SwsFlags flags);

    /// <summary>
    /// The converter handle must come from CreateColorConvertor and must not be used after
    /// FreeColorConvertor. The int results are native status codes that callers must check. Source
    /// and destination pointers and strides are passed raw, so their layout must match the formats
    /// given when the converter was created; a mismatch corrupts memory rather than raising a
    /// managed error.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int Convert(ref nint converter, IntPtr rawSrcImages, uint rawSrcStrides, IntPtr rawDstImages, uint rawDstStrides);

    /// <summary>
    /// Освобождает конвертер.
    /// </summary>
    [DllImport(LibraryName, CallingConvention = CallingConvention.Cdecl)]
    public static extern int FreeColorConvertor(ref nint converter);
}
