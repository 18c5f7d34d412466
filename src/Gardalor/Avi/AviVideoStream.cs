/*
 * Writes video frames to one stream of an AVI file through the AVIFile API in one of three ways:
 * raw, through a compressed stream built from external codec options, or through an internal codec
 * that encodes each frame itself. The constructor first initializes an internal codec. It then
 * creates the stream and sets its bitmap format, which also allocates a pinned buffer holding a
 * BITMAPINFOHEADER followed by one frame. The AddFrame overloads reduce a Bitmap or byte array to
 * a pointer, whose data is either flipped into that buffer or handed to the codec before
 * AVIStreamWrite. Close must come last: it flushes an internal codec, releases the streams and
 * unpins the buffer.
 */
using System;
using System.Drawing;
using Bitmap				= System.Drawing.Bitmap;
using BitmapData			= System.Drawing.Imaging.BitmapData;
using PixelFormat			= System.Drawing.Imaging.PixelFormat;
using Marshal				= System.Runtime.InteropServices.Marshal;
using GCHandle				= System.Runtime.InteropServices.GCHandle;
using GCHandleType			= System.Runtime.InteropServices.GCHandleType;

namespace Gardalor.Avi
{
	/// <summary>
	/// Implements video stream in AVI file. Uses builtin or user defined codec.
	/// </summary>
    public class AviVideoStream : AviStream
	{
		/// <summary>
		/// Flag passed to AVIStreamWrite when the internal codec reports a key frame.
		/// </summary>
		private const int AVIIF_KEYFRAME = 0x10;

		protected AviVideoCodecBase	aviCodec;

		/// <summary>
		/// Frame's data 
		/// </summary>
		private byte[]		frameBuffer;
		/// <summary>
		/// Points just past the header inside the pinned frameBuffer, where raw frame data starts;
		/// set by SetFormat.
		/// </summary>
		private IntPtr		frameBufferPtr;
		private int			frameBufferDataOffset;
		/// <summary>
		/// Bytes in one unpadded frame, width × height × bits / 8; for example 640 × 480 × 24 / 8 =
		/// 921600.
		/// </summary>
		private int			frameSize;
		/// <summary>
		/// Keeps frameBuffer pinned from SetFormat until Close, so frameBufferPtr keeps pointing at
		/// the same memory.
		/// </summary>
		private GCHandle	frameBufferHandle;
		
		private AviVideoFormat	format;

		protected double	frameRate;
		/// <summary>
		/// Number of frames written so far, also passed to AVIStreamWrite as the position of the
		/// next frame.
		/// </summary>
		protected uint		countFrames;

        public double FrameRate
		{
			get { return frameRate; }
		}

		public int Width
		{
			get { return format.frameWidth; }
		}

		public int Height
		{
			get { return format.frameHeight; }
		}

        public int CountBitsPerPixel
        {
            get { return format.frameBitCount; }
        }

        public uint CountFrames
		{
			get { return countFrames; }
		}

		internal AviVideoStream( IntPtr aviFile, AviVideoCodecBase codec, double frameRate, 
			AviVideoFormat format )
		{
			this.aviFile      = aviFile;
			this.aviCodec     = codec;
			this.frameRate    = frameRate;
			this.format       = format;
			countFrames  = 0;
			currentStreamSize = 0;
			
			// An internal codec is set up before the stream exists, so a failure throws before
			// anything is created in the file.
			if( aviCodec != null && 
				!aviCodec.IsExternal() && 
				!((AviVideoCodecInternal)aviCodec).Initialize( 
                    format, frameRate, (int) aviCodec.CompressionQuality
                ) 
            )
			{
				throw new AviException( "Exception in VideoCodec.Initialize()" );
			}

			CreateStream();
		}

		/// <summary>
		/// Turns a fractional rate into an integer rate and scale by multiplying both by 10 until
		/// the rate is whole, at most five times; 12.5 becomes rate 125 with scale 10, while 25
		/// stays 25 with scale 1.
		/// </summary>
		private void GetRateAndScale( ref double frameRate, ref int scale )
		{
			scale = 1;
			
			for( int i = 5; 
				frameRate != (long)frameRate && 
				i != 0; 
				i-- )
			{
				frameRate *= 10d;
				scale *= 10;
			}
		}

		private void CreateStreamWithoutFormat()
		{
			// fill stream info structure
			Avi.AVISTREAMINFO streamInfo;
			streamInfo = new Avi.AVISTREAMINFO();
			streamInfo.fccType = Avi.streamtypeVIDEO;
			streamInfo.fccHandler = Avi.streamtypeVIDEOHANDLER;
			streamInfo.dwFlags = 0;
			streamInfo.dwCaps = 0;
			streamInfo.wPriority = 0;
			streamInfo.wLanguage = 0;
			double rate = frameRate;
			int scale = 1;
		    GetRateAndScale(ref rate, ref scale);
		    streamInfo.dwScale = scale;
			// AVI reads the frame rate as dwRate / dwScale per second, so 125 / 10 gives 12.5.
			streamInfo.dwRate = (int) rate;
			streamInfo.dwStart = 0;
			streamInfo.dwLength = 0;
			streamInfo.dwInitialFrames = 0;
			streamInfo.dwSuggestedBufferSize = 0;
			streamInfo.dwQuality = aviCodec != null ? (int) aviCodec.CompressionQuality*100 : -1;
			streamInfo.dwSampleSize = 0;
			streamInfo.rcFrame.top = 0;
			streamInfo.rcFrame.left = 0;
			streamInfo.rcFrame.bottom = (uint) format.frameHeight;
			streamInfo.rcFrame.right = (uint) format.frameWidth;
			streamInfo.dwEditCount = 0;
			streamInfo.dwFormatChangeCount = 0;
			streamInfo.szName = new UInt16[ 64 ];

			// The stream is created with no format; CreateStream sets it afterwards on either this
			// stream or the compressed one.
			int code = Avi.AVIFileCreateStream( aviFile, out aviStream, ref streamInfo );
			if( code != 0 )
			{
				throw new AviException( "Exception in AVIFileCreateStream", code);
			}

		}

		private void CreateStream()
		{
			CreateStreamWithoutFormat();

			// With an external codec the format goes on the compressed stream that wraps
			// aviStream; otherwise it goes directly on aviStream.
			if( aviCodec != null && aviCodec.IsExternal())
			{
				CreateCompressedStream();
			}
			else
			{
				SetFormat(aviStream);
			}
		}

		private void CreateCompressedStream()
		{
			int code = Avi.AVIMakeCompressedStream( out compressedStream, aviStream, 
				ref(((AviVideoCodecExternal) aviCodec).Options), 0 );
			if( code != 0 )
			{
				throw new AviException("Exception in AVIMakeCompressedStream", code);
			}

			SetFormat(compressedStream);
		}

		/// <summary>
		/// Adds one frame as bitmap to stream
		/// </summary>
		/// <param name="bitmap">Frame in bmp-format</param>
		public void AddFrame( Bitmap bitmap )
		{
            // The rectangle uses the stream's size, not the bitmap's, so the bitmap must be at
            // least that large; pixels are delivered at the stream's depth, in unpadded rows.
            PixelFormat pf = format.frameBitCount == 32 ? PixelFormat.Format32bppRgb :
                format.frameBitCount == 16 ? PixelFormat.Format16bppRgb555 : PixelFormat.Format24bppRgb;
            BitmapData bd = bitmap.LockBits(
                new Rectangle(0, 0, format.frameWidth, format.frameHeight),
                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                pf
                );
			try 
			{
				// Row length without padding; the locked bitmap's own Stride can be larger, so
				// rows are copied one at a time, e.g. width 10 at 24 bits gives 30 bytes against a
				// Stride of 32.
				int stride = format.frameWidth * Image.GetPixelFormatSize( pf ) / 8;
				byte[] packed = new byte[ stride * format.frameHeight ];
				for( int row = 0; row < format.frameHeight; row++ )
				{
					Marshal.Copy( new IntPtr( bd.Scan0.ToInt64() + (long) row * bd.Stride ), packed, row * stride, stride );
				}
				this.AddFrame(packed);
			}
			finally
			{
				bitmap.UnlockBits( bd );
			}
		}

		/// <summary>
		/// Adds one byte[] frame to stream
		/// </summary>
		/// <param name="bgr"></param>
		public void AddFrame( byte[] bgr )
		{
            // Pinning keeps the array from moving while the pointer overload reads from its
            // address.
            GCHandle hGCHandle = GCHandle.Alloc(bgr, GCHandleType.Pinned);
            try
            {
                IntPtr buf_ptr = hGCHandle.AddrOfPinnedObject();
                this.AddFrame(buf_ptr);
            }
            finally
            {
                hGCHandle.Free();
            }
        }

		public void AddFrame( IntPtr bgr_ptr )
		{
			int code = 0;

			// Raw and external-codec frames are copied into the pinned buffer; on the external
			// path they are written to compressedStream, which does the encoding.
			if( aviCodec == null || aviCodec.IsExternal() )
			{
				// rows are stored bottom-up in the frame buffer
				int offset = frameBufferDataOffset;
				int stride = format.frameWidth * format.frameBitCount / 8;
				// Starts at the last row of the input, read as top-down unpadded rows totalling
				// frameSize bytes, and walks upward so the buffer holds rows bottom-up as a
				// positive-height bitmap header expects.
				IntPtr rowPtr = new IntPtr( bgr_ptr.ToInt64() + frameSize - stride );

				for( int row = format.frameHeight; row != 0; row-- )
				{
					Marshal.Copy( rowPtr, frameBuffer, offset, stride );
					offset += stride;
					rowPtr = new IntPtr( rowPtr.ToInt64() - stride );
				}

				int bytesWritten = 0;
				code = Avi.AVIStreamWrite( aviCodec == null ? aviStream : compressedStream, 
					(int) countFrames, 1, frameBufferPtr, frameSize, 0, 0, ref bytesWritten );
				// Size is counted only when bytes were written, and each write adds its chunk
				// header.
				if( bytesWritten != 0 )
				{
					currentStreamSize += (uint)( bytesWritten + Avi.sizeOfChunkHeader );
				}
			}
			else
			{
				IntPtr encodedPtr;
				int encodedSize;
				int isKeyFrame;

				// The internal codec returns its own encoded buffer and size, and reports whether
				// the result is a key frame.
				if( !((AviVideoCodecInternal) aviCodec).EncodeFrame( bgr_ptr, out encodedPtr, out encodedSize, out isKeyFrame ) )
				{
					throw new AviException( "Exception in internal codec" );
				}

				int bytesWritten = 0;
				code = Avi.AVIStreamWrite( aviStream, (int) countFrames, 1, encodedPtr, encodedSize, 
					isKeyFrame != 0 ? AVIIF_KEYFRAME : 0, 0, ref bytesWritten );
				if( bytesWritten != 0 )
				{
					currentStreamSize += (uint)( bytesWritten + Avi.sizeOfChunkHeader );
				}
			}

			// A failed write throws before countFrames advances, so the next call reuses the same
			// position.
			if( code != 0 )
			{
				throw new AviException( "Exception in VideoStreamWrite", code );
			}

			countFrames++;
		}

		/// <summary>
		/// Sets the bitmap header on the given stream and builds the pinned frame buffer; frameSize
		/// is computed here, so AddFrame relies on this having run.
		/// </summary>
		private void SetFormat( IntPtr aviStream )
		{
			Avi.BITMAPINFOHEADER bi = new Avi.BITMAPINFOHEADER();
			bi.biSize = Marshal.SizeOf( bi );
			bi.biWidth = format.frameWidth;
			bi.biHeight = format.frameHeight;
			bi.biPlanes = 1;
			bi.biBitCount = (short) format.frameBitCount;
			frameSize = format.frameWidth * format.frameHeight * format.frameBitCount / 8;
			bi.biSizeImage = frameSize;
			// Compression 0 marks raw pixels; otherwise the internal codec's signature is
			// declared.
			bi.biCompression = aviCodec == null || aviCodec.IsExternal() ? 0 : aviCodec.CodecSignature;

			int code = Avi.AVIStreamSetFormat( aviStream, 0, ref bi, bi.biSize );
			if( code != 0 )
			{
				throw new AviException( "Error in VideoStreamSetFormat", code );
			}

			// buffer holds the header followed by the frame data
			frameBuffer = new byte[ bi.biSizeImage + bi.biSize ];
			frameBufferHandle = GCHandle.Alloc( frameBuffer, GCHandleType.Pinned );
			IntPtr bufferPtr = frameBufferHandle.AddrOfPinnedObject();
			// Frame data begins after the header, whose length is biSize.
			frameBufferDataOffset = bi.biSize;
			frameBufferPtr = new IntPtr( bufferPtr.ToInt64() + frameBufferDataOffset );
			// Copies the header into the start of the buffer, ahead of the frame data.
			Marshal.StructureToPtr( bi, bufferPtr, false );
		}

		public override void Close()
		{
			if( aviCodec != null )
			{
				if( aviCodec.IsExternal() )
				{
					Avi.AVIStreamRelease( compressedStream );
					compressedStream = IntPtr.Zero;
				}
				else
				{
					IntPtr encodedPtr;
					int encodedSize;
					int isKeyFrame;

					// flush frames still held by the codec
					while( true )
					{
						// Passing IntPtr.Zero asks the codec for frames it still holds; a returned
						// size of zero ends the loop.
						if( !((AviVideoCodecInternal) aviCodec).EncodeFrame( IntPtr.Zero, out encodedPtr, out encodedSize, out isKeyFrame ) )
						{
							throw new AviException( "Exception in internal codec" );
						}

						if( encodedSize == 0 )
						{
							break;
						}

						int bytesWritten = 0;
						int code = Avi.AVIStreamWrite( aviStream, (int) countFrames, 1, encodedPtr, encodedSize, 
							isKeyFrame != 0 ? AVIIF_KEYFRAME : 0, 0, ref bytesWritten );
						if( code != 0 )
						{
							throw new AviException( "Exception in VideoStreamWrite", code );
						}

						countFrames++;
					}

					((AviVideoCodecInternal) aviCodec).Free();
				}

				// Clearing the codec makes a second Close skip both the flush and the codec
				// release.
				aviCodec = null;
			}

			if( aviStream != IntPtr.Zero )
			{
				Avi.AVIStreamRelease( aviStream );
				aviStream = IntPtr.Zero;
			}

			// The handle is freed only if SetFormat got as far as pinning the buffer, and only
			// once.
			if( frameBufferHandle.IsAllocated )
			{
				frameBufferHandle.Free();
			}
		}
	}
}
