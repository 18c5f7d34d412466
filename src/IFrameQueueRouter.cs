public interface IFrameQueueRouter : Gardalor.IService {
    void Enqueue(System.Guid channelId, Gardalor.Frames.RawFrame frame);
    void RegisterWriter(System.Guid channelId, Gardalor.IQueueWriter<Gardalor.Frames.RawFrame> writer);
}
