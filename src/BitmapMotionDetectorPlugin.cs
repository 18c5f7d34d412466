/*
 * Feeds a GDI+ bitmap to the motion detector pipeline in place of native engine output.
 * SetBitmapForDetection copies the bitmap into a tightly packed 24-bit buffer and marks each pixel
 * that is not pure white. OnGetBayerFromDll later hands both buffers to the base class's
 * GetBackgroundImage. SetBitmapForDetection must run first, since the output method reads the
 * buffers it fills.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Gardalor;
using Gardalor.Analysis;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

public class BitmapMotionDetectorPlugin : NativeMotionDetectorPlugin, IPlugin {
    /// <summary>
    /// -1 never equals a width times height, so the first call always reallocates; because ||
    /// short-circuits, frame.Length is not read while frame is still null.
    /// </summary>
    int frameSize = -1;
    int prevStride = -1;
    byte[] frame = null;
    int[] detectedArr = null;

    public Guid Id
    {
        get
        {
            return new Guid("FF6ED8FC-01EA-41F1-AD64-B27CC312A486");
        }
    }

    public void Initialize(IPluginHost host)
    {
    }

    public string Name
    {
        get { return "MelneDor Motion Detector From Bitmap"; }
    }


    public string ShortName
    {
        get
        {
            return "MelneDor";
        }
    }




    public unsafe void SetBitmapForDetection(Bitmap bmp) {
        var bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

        // Buffers are reallocated when the pixel count or the padded frame size changes.
        if (frameSize != bmp.Width * bmp.Height || frame.Length != bmp.Height * bmpData.Stride) {
            frameSize = bmp.Width * bmp.Height;
            frame = new byte[bmp.Height * bmpData.Stride];
            detectedArr = new int[frameSize];
        }
        prevStride = bmpData.Stride;
        Marshal.Copy(bmpData.Scan0, frame, 0, bmp.Height * bmpData.Stride);
        bmp.UnlockBits(bmpData);

        fixed (byte* ptr = frame) {
            fixed (int* intptr = detectedArr) {
                byte* bgr = ptr;
                int* idxs = intptr;
                // Compacts the buffer in place: bgr advances 3 bytes per pixel with no row padding
                // while curRow follows the stride, so bgr never passes curRow and each write lands
                // on bytes already read. With width 5 and stride 16, row 1 is read from offset 16
                // but written from offset 15.
                for (int row = 0; row < bmp.Height; row++) {
                    byte* curRow = (ptr + row * prevStride);
                    // A pixel is marked 1 unless all three bytes are 255, since only 255+255+255
                    // reaches 765.
                    for (int column = 0; column < bmp.Width; column++) {
                        *idxs = (*bgr = *curRow) + 
                            (bgr[1] = curRow[1]) + 
                            (bgr[2] = curRow[2]) < 255 * 3 ? 1 : 0;
                        idxs++;
                        curRow += 3;
                        bgr += 3;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Copies only the first 3*frameSize packed bytes, so tmpByte must hold at least that many and
    /// detectedArr at least frameSize entries; the leftover bytes at the end of the buffer are
    /// never handed out.
    /// </summary>
    public override unsafe void OnGetBayerFromDll(Byte[] tmpByte, Int32[] detectedArr) {
        fixed (byte* bsrc = this.frame) {
            fixed (byte* bdst = tmpByte) {
                for (int i = 0; i < 3 * frameSize; i++) {
                    bdst[i] = bsrc[i];
                }
            }
        }

        this.detectedArr.CopyTo(detectedArr, 0);
    }
}
