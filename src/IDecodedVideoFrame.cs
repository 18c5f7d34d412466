/*
 * Decoded video frame that is also a frame reference, exposes its bytes through an unsafe wrapper
 * or as a Bitmap, and returns another instance through Clone2.
 */
using System.Drawing;
using Gardalor;
using Gardalor.DecodingSystem;

public interface IDecodedVideoFrame : System.IDisposable, IReferencedData, IVideoFrame, IFrameReference, IEncodedFrame
{
	IUnsafeBytes GetUnsafeBytes();
	Bitmap GetBitmap();
	IDecodedVideoFrame Clone2();
}
