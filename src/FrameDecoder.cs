using System;
using Gardalor;
using Gardalor.RealTimeFrameProviding;

/// <summary>
/// Decodes the frames of a FrameRef. A JPEG picture (MJPEG) goes through the JPEG library's entry
/// points (DecodeFrameFormat, DecodeFrame, FreeImage) into BGR pixels; the other encodings (H.264,
/// HEVC, MPEG-4) and sound have no decoder here, and like a frame that does not decode they give null.
/// A JPEG picture needs no other frame, so popData changes nothing.
/// </summary>
public class FrameDecoder : IFrameDecoder
{
    public unsafe IDecodedFrame DecodeVideoFrame(FrameRef fr, bool popData = true)
    {
        var wrapper = fr.FrameWrapper;
        if (!wrapper.IsMjpeg())
            return null;
        var data = wrapper.UndecodedRefData;
        int width, height, channels, hint, step;
        Ipp_JPEG_COLOR color;
        Ipp_JPEG_SAMPLING sampling;
        Ipp_JPEG_MODE mode;
        byte[] pixels;
        fixed (byte* frame = &data.Buffer[data.Offset])
        {
            if (IppJpegDecoderLib.DecodeFrameFormat(frame, data.Length, &width, &height, &channels, &color, &sampling, &mode, &hint) != 0)
                return null;
            byte* image = null;
            if (IppJpegDecoderLib.DecodeFrame(frame, data.Length, hint, &image, &step, &width, &height, null, null, null) != 0)
                return null;
            try
            {
                pixels = new byte[width * height * 3];
                fixed (byte* target = pixels)
                    for (int y = 0; y < height; y++)
                        Buffer.MemoryCopy(image + (long)y * step, target + y * width * 3, width * 3, width * 3);
            }
            finally
            {
                IppJpegDecoderLib.FreeImage(&image);
            }
        }
        return new DecodedFrame(pixels, width, height, wrapper.Id, fr.SrcId, wrapper.TimeStamp, true,
            wrapper.EncodingFormat, wrapper.GetAdditionalData());
    }

    public IAudioBuffer DecodeSoundFrame(FrameRef fr)
    {
        return null;
    }

    public void Dispose()
    {
    }
}
