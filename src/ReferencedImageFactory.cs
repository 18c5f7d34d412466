/*
 * Implements IImageCreator by wrapping the given referenced bytes and layout values in a
 * ReadonlyImageDataFromBytes, passing every argument through unchanged.
 */
using System;
using System.Drawing;
using Gardalor;
using Gardalor.Services;

/// <summary>
/// Image creator over referenced bytes.
/// </summary>
public class ReferencedImageFactory : IImageCreator
{
    /// <see cref="IImageCreator"/>
    public IReferencedImage GetReferenceImageFromReferenceBytes(DateTime timestamp, Size size, int stride,
        int bitPerPixel, IReferencedBytes referencedBytes)
    {
        return new ReadonlyImageDataFromBytes(timestamp, size, stride, bitPerPixel, referencedBytes);
    }
}
