public interface IFrameSource {
    /// <summary>
    /// Событие, возникающее при приеме очередного кадра.
    /// </summary>
	event System.Action<Gardalor.RealTimeFrameProviding.RawFrameWrapper> NewFrame;

	/// <summary>
	/// Moves the source to the given time, and frames that follow arrive through NewFrame.
	/// </summary>
	void SeekTo(System.DateTime time);

	void Restart();
}
