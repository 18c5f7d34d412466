namespace Gardalor.Sound
{
    /// <summary>
    /// Playback contract; Initialize returns false on failed setup, and two stop variants exist
    /// because the calling thread matters.
    /// </summary>
    public interface ISoundPlayer
    {
        bool Initialize();
        WaveFormat Format { get; }
        //Size of internal input data buffer in bytes
        int InternalBufferSize { get; }
        //Start audio playback (asyncronous)
        void Play();
        //Stops audio playback (syncronous in current thread). If called not in main thread, uses Control.Invoke() to be executed syncronously in main thread
        void SyncStop();
        /// <summary>
        /// Stops audio playback (asyncronous). 
        /// If it is called from UI thread then uses Control.Invoke() to prevent deadlock issues in base class (AudioPlayer). 
        /// If it is called from an audio thread then uses Control.BeginInvoke() 
        /// In any case, audio thread is properly stopped
        /// </summary>
        void AsyncStop();
        //Sets playback voluem from 0 to 100
        int Volume { set; }
        //Free schedulers
        void Dispose();
    }
}
