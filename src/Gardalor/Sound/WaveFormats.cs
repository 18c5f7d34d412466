namespace Gardalor.Sound
{
	/// <summary>
	/// Values are WAVE format tags, so they must stay fixed.
	/// </summary>
	public enum WaveFormats
	{
        //
        // Summary:
        //     PCM.
        Pcm = 1,
        //
        // Summary:
        //     IEEE float.
        Float = 3,
        //
        // Summary:
        //     MPEG audio codec
        Mpeg = 80
	}
	
	
	
}
