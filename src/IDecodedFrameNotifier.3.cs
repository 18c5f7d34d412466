/// <summary>
/// Disposable source raising an event with a decode status and frame info when a decoded frame
/// arrives.
/// </summary>
public interface IDecodedFrameNotifier : System.IDisposable {
    event System.Action<Gardalor.DecodingSystem.DecodedFrameStatus, IFrameInfo> DecodedFrameReceived;

}
