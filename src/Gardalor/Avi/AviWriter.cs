using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Gardalor.Avi
{
	public class AviWriter: System.IDisposable
	{
		private const int OF_SHARE_DENY_WRITE = 0x20;

		private readonly IntPtr	_aviFile = new IntPtr(0);
        private readonly ArrayList _streams = new ArrayList();
        private bool _closed;

		public AviWriter(string fileName)
		{
			// Every successful AVIFileInit is paired with an AVIFileExit, both on the failure path
			// here and in Close.
			Avi.AVIFileInit();

			// OF_SHARE_DENY_WRITE stops other processes from writing to the file while it is open.
			int Result = Avi.AVIFileOpen( ref _aviFile, fileName, 
				Avi.OF_CREATE | Avi.OF_WRITE | OF_SHARE_DENY_WRITE, 0 );

			if( Result != 0 )
			{
				Avi.AVIFileExit();

				throw new AviException( "Exception in AVIFileOpen", Result );
			}
		}

        /// <summary>
        /// Adds an videostream to AVI-File.
        /// </summary>
        /// <param name="codec">If NULL, no codec used (uncompressed)</param>
        /// <param name="format">Frame format of the stream</param>
        public AviVideoStream AddVideoStream(AviVideoCodecBase codec, double frameRate, AviVideoFormat format)
        {
            AviVideoStream avs = new AviVideoStream(_aviFile, codec, frameRate, format);

            _streams.Add( avs );

            return avs;
        }

		 /// <summary>
		 /// Adds an audiostream to AVI-File
		 /// </summary>
        public AviSoundStream AddSoundStream(AviSoundCodecBase codec, AviSoundFormat format)
        {
            AviSoundStream avs = new AviSoundStream(_aviFile, codec, format);
            _streams.Add( avs );

            return avs;
        }

        /// <summary>
        /// Returns current size of file in bytes.
        /// </summary>
        public uint GetCurrentSize()
		{
			uint size = 0;

			// The total is the sum of the streams' running estimates, not the size on disk.
			foreach( AviStream stream in _streams )
			{
				size += stream.CurrentSize;
			}

			return size;
		}

		/// <summary>
		/// Closes AVI-File
		/// </summary>
		public void Close()
		{
			if( _closed ) return;
			_closed = true;

			// Streams are closed before the file is released so that their pending data is written
			// first.
			foreach( AviStream s in _streams ) {
				s.Close();
			}

            _streams.Clear();

			// Only the first call releases the file and exits AVIFile; a second call, including
			// Dispose after Close, returns above.
			Marshal.Release( _aviFile );
			
			Avi.AVIFileExit();
		}

        /// <summary>
        /// Closes AVI-File (with IDisposable)
        /// </summary>
        public void Dispose()
        {
            Close();
        }
    }
}
