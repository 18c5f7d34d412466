/*
 * Holds the AVI sound sample parameters, and the video frame size and bit depth.
 */
namespace Gardalor.Avi
{
	public struct AviSoundFormat
	{
		public int samplesRate;
		public int bitsPerSample;
		public int channels;
	}

	public struct AviVideoFormat
	{
		public int frameWidth;
		public int frameHeight;
		public int frameBitCount;
	}
}
