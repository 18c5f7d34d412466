/*
 * Crops a thumbnail around a marked region of a video frame. CreateThumbnail widens the region,
 * which is given in fractions of the frame, and converts it to pixels. It then pads small sides
 * and clamps the rectangle into the frame. Finally it asks the injected frame factory to crop, and
 * also to scale down when the larger side exceeds the requested size.
 */
using System;
using System.Windows;

using System.Drawing;

using Gardalor.Archiving;

public class FrameThumbnailer
{
    public const double MaxThumbnailSize = 150;

    private readonly IFrameFactory _frameFactory;

    public FrameThumbnailer(IFrameFactory frameDecodingService)
    {
        if (frameDecodingService == null)
            throw new ArgumentNullException("frameDecodingService");
        this._frameFactory = frameDecodingService;
    }

    /// <summary>
    /// The cast throws InvalidCastException when frame is not an IVideoFrame.
    /// </summary>
    public IDecodedFrame CreateThumbnail(IDecodedFrame frame, FramePartLink framePartLink, double minSize)
    {
        var videoFrame = (IVideoFrame)frame;

        Rect rectInFrame = framePartLink.position;
        // Grows the region by 20% of its size on each side. For example, a box 0.1 wide at X 0.5
        // becomes 0.14 wide, starting at 0.48.
        rectInFrame = Expand(rectInFrame, 0.2);

        int left = (int)Math.Floor(rectInFrame.Left * videoFrame.Width);
        int top = (int)Math.Floor(rectInFrame.Top * videoFrame.Height);
        int width = (int)Math.Ceiling(rectInFrame.Width * videoFrame.Width);
        // Sides under 50 pixels get 20 more pixels, shifted so that 10 are added on each side.
        if (width < 50)
        {
            width += 20;
            left -= 10;
        }

        int height = (int)Math.Ceiling(rectInFrame.Height * videoFrame.Height);
        if (height < 50)
        {
            height += 20;
            top -= 10;
        }
        // Clamps the origin first and the size second, so that width and height fit what remains
        // from left and top. For example, a frame 640 wide with left 600 and width 80 ends with
        // width 39.
        EnsureInBounds(ref left, 0, videoFrame.Width - 1);
        EnsureInBounds(ref top, 0, videoFrame.Height - 1);
        EnsureInBounds(ref width, 0, videoFrame.Width - left - 1);
        EnsureInBounds(ref height, 0, videoFrame.Height - top - 1);

        var preciseCropRect = new Int32Rect(left, top, width, height);

        // The larger side is scaled to minSize. For example, a 300x200 crop with minSize 150 gives
        // a coefficient of 0.5 and a 150x100 output. Crops already within minSize keep their pixel
        // size, because the scaling branch runs only when the coefficient is below 1.
        double originalDiameter = width;
        if (originalDiameter < height)
            originalDiameter = height;
        double resizeCoefficient = 1;
        if (originalDiameter > 0)
            resizeCoefficient = minSize / originalDiameter;

        if (resizeCoefficient < 1 && width > 0 && height > 0)
            return this._frameFactory.CropFrame(frame, preciseCropRect, new System.Drawing.Size((int)(width * resizeCoefficient), (int)(height * resizeCoefficient)));
        return this._frameFactory.CropFrame(frame, preciseCropRect);
    }

    /// <summary>
    /// Coordinates are fractions of the frame, so the grown rectangle is cut at 0 and 1 on every
    /// edge.
    /// </summary>
    private static Rect Expand(Rect r, double factor)
    {
        var grownRect = new Rect
                            {
                                X = Math.Max(0, r.X - r.Width * factor),
                                Y = Math.Max(0, r.Y - r.Height * factor)
                            };
        grownRect.Width = Math.Min(1, r.Right + r.Width * factor) - grownRect.X;
        grownRect.Height = Math.Min(1, r.Bottom + r.Height * factor) - grownRect.Y;

        return grownRect;
    }

    /// <summary>
    /// Clamps x into the range from min to max; min wins if it exceeds max, because the lower check
    /// returns first.
    /// </summary>
    private static void EnsureInBounds(ref int x, int min, int max)
    {
        if (x < min)
        {
            x = min;
            return;
        }
        if (x > max)
            x = max;
    }
}
