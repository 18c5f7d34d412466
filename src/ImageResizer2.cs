/*
 * Scales 24-bit BGR images with native routines, over managed byte arrays, ImageData and
 * IReferencedImage buffers. The ScaleQuality overloads convert the quality and forward to the
 * IppScaleQuality methods. ScaleRawBgr is the array path that ScaleImageData builds on, and it
 * hands back tightly packed rows. The pointer-based paths hold raw buffers only for the native
 * call, treat a return of 0 as success, and log exceptions and return false instead of throwing.
 */
using System;
using System.Drawing;
using System.Windows;
using Gardalor;
using Gardalor.Services;
using Size = System.Drawing.Size;

public class ImageResizer2 : IImageResizer
{
	private static ImageResizer2 _instance;

	/// <summary>
	/// Created lazily on the first read of Instance.
	/// </summary>
	public static ImageResizer2 Instance
	{
		get { return _instance ?? (_instance = new ImageResizer2()); }
	}

	public unsafe void ScaleRawBgr(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, IppScaleQuality quality)
	{
		// The caller's buffer is reused only when its length is exactly dstStride times dstH;
		// otherwise a new one is allocated and returned through the ref.
		var dstBufSize = dstStride * dstH;
		if (bgrV1 == null || bgrV1.Length != dstBufSize)
			bgrV1 = new byte[dstBufSize];

		var dstNChannels = srcNChannels;
		IppNativeScaler.ScaleJpeg(bgrV, bgrV1, 0, srcW, srcH, dstNChannels,
			srcStride, dstW, dstH, dstStride, quality);

		// The native call writes rows dstStride bytes apart, so padded rows are repacked. Example:
		// dstW 10 with 3 channels and stride 32 leaves 2 padding bytes per row, and pixel (2,1)
		// moves from byte 38 to byte 36. Afterwards bgrV1 and dstStride describe the packed
		// buffer.
		if (dstStride != dstW*dstNChannels)
		{
			var bgrBufCorrectStride = new byte[dstW*dstH*dstNChannels];
			fixed (byte* rawBgr = bgrV1)
			{
				fixed (byte* b = bgrBufCorrectStride)
				{
					for (int j = 0; j < dstH; j++)
					{
						for (int i = 0; i < dstW; i++)
						{
							var hBufPos = j*dstStride + i*dstNChannels;
							var correctPos = (j*dstW + i)*dstNChannels;
							b[correctPos] = rawBgr[hBufPos];
							b[correctPos + 1] = rawBgr[hBufPos + 1];
							b[correctPos + 2] = rawBgr[hBufPos + 2];
						}
					}
				}
			}

			bgrV1 = bgrBufCorrectStride;
			dstStride = dstW*dstNChannels;
		}
	}

	public ImageData ScaleImageData(ImageData src, Size dstSize, IppScaleQuality quality)
	{
	    // The same ImageData object is returned unscaled when the size already matches.
	    if (src.Width == dstSize.Width && src.Height == dstSize.Height)
	    {
	        return src;
	    }

		var bytesPerPixel = 3;
		var dstBytesSize = ImageBufferFactory.GetBufferSize(dstSize.Width, dstSize.Height, 24);
		var newStride = dstBytesSize.Stride;
		var newByteBuffer = dstBytesSize.ImageBuffer;
		// ScaleRawBgr may swap in a repacked buffer and change the stride, so the result is built
		// from the updated newStride and newByteBuffer.
		ScaleRawBgr(src.Data, ref newByteBuffer, src.Width, src.Height, bytesPerPixel,
			src.Stride, dstSize.Width, dstSize.Height, ref newStride, quality);
		return new ImageData(dstSize.Width, dstSize.Height, newByteBuffer, src.Timestamp, 24, newStride);
	}

	public unsafe bool ScaleReferencedImage(IReferencedImage srcImage, IReferencedImage dstImage, IppScaleQuality quality)
	{
		const int nChannelsSmallImage = 3;

		var wSrc = srcImage.Size.Width;
		var hSrc = srcImage.Size.Height;
		var wDst = dstImage.Size.Width;
		var hDst = dstImage.Size.Height;

		try
		{
			// The native call takes pointers to the buffer pointers. Both unsafe byte handles are
			// disposed as soon as it returns, and only its result code is kept.
			int dummy;
			using (var srcB = srcImage.TryGetUnsafeBytes())
			using (var dstB = dstImage.TryGetUnsafeBytes())
			{
				var wSmallAdd = (byte*)srcB.Pointer.ToPointer();
				var wBigAdd = (byte*)dstB.Pointer.ToPointer();

				var wSmallAddP = wSmallAdd;
				var wBigAddP = wBigAdd;

				dummy = IppJpegNative.ScaleBitmap(&wSmallAddP, &wBigAddP,
					wSrc, hSrc, nChannelsSmallImage, srcImage.Stride,
					 wDst, hDst, dstImage.Stride, quality);
			}

			return dummy == 0;
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, "Error scaling auto");
			return false;
		}
	}

	public unsafe bool ScaleImageToReferenced(ImageData src, IReferencedImage dstImage, IppScaleQuality quality)
	{
		const int nChannelsSmallImage = 3;

		var wSrc = src.Width;
		var hSrc = src.Height;
		var wDst = dstImage.Size.Width;
		var hDst = dstImage.Size.Height;

		try
		{
			int dummy;
			using (var dstB = dstImage.TryGetUnsafeBytes())
			{
				// The managed source array is pinned so the native call can read it through a
				// pointer.
				fixed (byte* srcB = src.Data)
				{
					var wSmallAdd = (byte*) srcB;
					var wBigAdd = (byte*) dstB.Pointer.ToPointer();

					var wSmallAddP = wSmallAdd;
					var wBigAddP = wBigAdd;

					dummy = IppJpegNative.ScaleBitmap(&wSmallAddP, &wBigAddP,
						wSrc, hSrc, nChannelsSmallImage, src.Stride,
						wDst, hDst, dstImage.Stride, quality);
				}
			}

			return dummy == 0;
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, "Error scaling auto");
			return false;
		}
	}

	public void ScaleBgrV(byte[] bgrV, ref byte[] bgrV1, int srcW, int srcH, int srcNChannels, int srcStride, int dstW, int dstH, ref int dstStride, ScaleQuality quality)
	{
		ScaleRawBgr(bgrV, ref bgrV1, srcW, srcH, srcNChannels, srcStride, dstW, dstH, ref dstStride, ScaleQualityExtensions.ToIppScaleQuality(quality));
	}

	public bool ScaleBgrV(IReferencedImage srcImage, IReferencedImage dstImage, ScaleQuality quality)
	{
		return ScaleReferencedImage(srcImage, dstImage, ScaleQualityExtensions.ToIppScaleQuality(quality));
	}

	public bool ScaleBgrV(ImageData src, IReferencedImage dstImage, ScaleQuality quality)
	{
		return ScaleImageToReferenced(src, dstImage, ScaleQualityExtensions.ToIppScaleQuality(quality));
	}

	/// <summary>
	/// Scales a region given in relative coordinates, such as 0 to 1 of the width and height, to
	/// fill outImage at Middle quality. Rect is a struct, so scaling it here leaves the caller's
	/// value unchanged.
	/// </summary>
	public unsafe bool ZoomRegion(IReferencedImage originalImage, IReferencedImage outImage, Rect relativeZoomRect)
	{
		const IppScaleQuality quality = IppScaleQuality.Middle;
		var bytesPerPixel = originalImage.BitPerPixel / 8;

		relativeZoomRect.Scale(originalImage.Size.Width,
			originalImage.Size.Height);
		var originalRoi = new Int32Rect((int) Math.Round(relativeZoomRect.X), (int) Math.Round(relativeZoomRect.Y),
			(int) Math.Round(relativeZoomRect.Width), (int) Math.Round(relativeZoomRect.Height));

		// Example: a 640x480 24-bit image with stride 1920 and relative rect (0.25, 0.5, 0.5,
		// 0.25) gives region (160, 240, 320, 120) and offset 1920*240 + 160*3 = 461280.
		var offset = originalImage.Stride*originalRoi.Y + originalRoi.X*bytesPerPixel;
		try
		{
			int dummy;
			using (var srcB = originalImage.TryGetUnsafeBytes())
			using (var dstB = outImage.TryGetUnsafeBytes())
			{
				var wSmallAdd = (byte*) srcB.Pointer.ToPointer();
				var wBigAdd = (byte*) dstB.Pointer.ToPointer();

				var wSmallAddP = wSmallAdd + offset;
				var wBigAddP = wBigAdd;

				// Passing the full image stride lets the scaler step from one region row to the
				// next inside the whole image.
				dummy = IppJpegNative.ScaleBitmap(&wSmallAddP, &wBigAddP,
					originalRoi.Width, originalRoi.Height, bytesPerPixel, originalImage.Stride,
					outImage.Size.Width, outImage.Size.Height, outImage.Stride, quality);
			}

			return (dummy == 0);
		}
		catch (Exception exc)
		{
			LogHost.LogException(exc, "Error scaling auto");
			return false;
		}
	}

	public ImageData ScaleImageWithLowQuality(ImageData originalImage, int w, int h)
	{
		var newSize = new Size(w, h);
		return ScaleImage(originalImage, newSize, ScaleQuality.Low);
	}

	public ImageData ScaleImageWithLowQuality(ImageData originalImage, double scale)
	{
		var currentWidth = originalImage.Width;
		var currentHeight = originalImage.Height;

		// Divides rather than multiplies, and truncates: scale 2 turns 641x480 into 320x240, and a
		// scale below 1 enlarges.
		var newWidth = (int)(currentWidth / scale);
		var newHeight = (int)(currentHeight / scale);
		return ScaleImageWithLowQuality(originalImage, newWidth, newHeight);
	}

	public ImageData ScaleImage(ImageData src, Size dstSize, ScaleQuality quality)
	{
		return ScaleImageData(src, dstSize, ScaleQualityExtensions.ToIppScaleQuality(quality));
	}
}
