/*
 * Cuts a part of a decoded frame out as a thumbnail. CropFrame takes the part's rectangle in 0–1
 * frame-relative units, enlarges it with InflateRect, converts it to pixels, widens very small
 * sides, clamps the result to the frame, and asks the frame factory to crop it and, when the crop
 * is larger than maxSize, to scale it down.
 */
using System;
using System.Windows;
using Gardalor.Archiving;

/// <summary>
/// Создает изображения нужного размера из композитного кадра
/// </summary>
public class FrameThumbnailBuilder
{
    private readonly IFrameFactory frameFactory = ApplicationHost.PluginManager.GetService<IFrameFactory>();

    public static readonly double DefaultThumbnailSize = 150d;

    public IDecodedFrame2 CropFrame(IDecodedFrame2 frame, FramePartLink partLink, double maxSize)
    {
        var rect = partLink.position;
        // Example: X=0.4, Width=0.1 becomes X=0.38, Width=0.14; on a 640-pixel-wide frame that
        // gives left 243 and width 90.
        rect = InflateRect(rect, 0.2); //расширяем квадрат со всех сторон
        int left = (int)Math.Floor(rect.Left * ((IFrameSize)frame).Width);
        int top = (int)Math.Floor(rect.Top * ((IFrameSize)frame).Height);
        int width = (int)Math.Ceiling(rect.Width * ((IFrameSize)frame).Width);
        // Sides under 50 pixels grow by 20 and shift back by 10, so the crop stays centred.
        if (width < 50)
        {
            width += 20;
            left -= 10;
        }
        int height = (int)Math.Ceiling(rect.Height * ((IFrameSize)frame).Height);
        if (height < 50)
        {
            height += 20;
            top -= 10;
        }

        // Clamping keeps left+width at most Width-1 and top+height at most Height-1.
        Clamp(ref left, 0, ((IFrameSize)frame).Width - 1);
        Clamp(ref top, 0, ((IFrameSize)frame).Height - 1);
        Clamp(ref width, 0, ((IFrameSize)frame).Width - left - 1);
        Clamp(ref height, 0, ((IFrameSize)frame).Height - top - 1);

        var cropRect = new System.Windows.Int32Rect(left, top, width, height);

        var maxSide = (double)width;
        if (maxSide < height) maxSide = height;
        var scale = 1.0;
        // Scale maps the longer side to maxSize: a 90×68 crop with maxSize 45 gives scale 0.5 and
        // output 45×34. A scale of 1 or more leaves the crop unscaled.
        if (maxSide > 0) scale = maxSize / maxSide;
        
        if (scale < 1 && width > 0 && height > 0)
        {
            return frameFactory.CropFrame(frame, cropRect, new System.Drawing.Size((int)(width * scale), (int)(height * scale)));
        }

        return frameFactory.CropFrame(frame, cropRect);
    }

    /// <summary>
    /// Moves each edge outward by ratio times the side length, keeping the result inside 0–1.
    /// </summary>
    private static Rect InflateRect(Rect source, double ratio)
    {
        Rect result;
        result = default(Rect);
        result.X = Math.Max(0.0, source.X - source.Width * ratio);
        result.Y = Math.Max(0.0, source.Y - source.Height * ratio);
        result.Width = Math.Min(1.0, source.Right + source.Width * ratio) - result.X;
        result.Height = Math.Min(1.0, source.Bottom + source.Height * ratio) - result.Y;
        return result;
    }

    private static void Clamp(ref int value, int min, int max)
    {
        if (value < min)
        {
            value = min;
            return;
        }
        if (value > max)
        {
            value = max;
        }
    }
}
