/*
 * Opens a proxy frame reader for one substream and reads frames from it, dropping dependent frames
 * whose predecessor was not the last video frame returned. OpenStream takes server URLs from
 * ServerUrlProvider, falls back to defaults when those are null or empty, and resets the
 * provider's URLs if building the reader throws. ReadFrame also resets them and marks the stream
 * ended when the reader yields no frame.
 */
namespace ActiveDirectoryAuthentication {
    using Gardalor;
    using Gardalor.ClientServer;
    using Gardalor.Config;
    using Gardalor.RealTimeFrameProviding;
    using System;

    public class RealTimeFrameStream : RealTimeSubStreamBase {
        private FrameId lastVideoFrameId;

        public RealTimeFrameStream(ConnectionParameters connectionParameters, SubStreamParameters subStreamParameters)
            : base(connectionParameters, subStreamParameters) {
        }

        protected override bool OpenStream() {
            Guid streamId = this.StreamIds[SubStreamInfo.StreamType];
            // Auth info set on this stream takes precedence over the current provider's.
            AuthInfo authInfo = this.CustomAuthInfo ?? AuthInfoProvider.GetCurrent().GetAuthInfo();
            var serverUrls = ServerUrlProvider.GetServerUrls();
            if (serverUrls.IsUrlsNullOrEmpty())
                serverUrls = this.GetDefaultServerUrls();
            ProxyRequest pr = new ProxyRequest(serverUrls, this.StreamParameters, authInfo, true, SubStreamInfo.StreamType, streamId) { TimeoutMs = this.RequestTimeoutMs };
            try {
                this.FrameReader = new ProxyFrameReader(pr);
            } catch (Exception) {
                ServerUrlProvider.ResetServerUrls();
                throw;
            }
            return true;
        }

        protected override RawFrameWrapper ReadFrame() {
            // Anything that is not a RawFrameWrapper, including null, is treated as the end of the
            // stream.
            RawFrameWrapper rfw = this.FrameReader.GetNextObject() as RawFrameWrapper;
            if (rfw == null) {
                ServerUrlProvider.ResetServerUrls();
                this.IsStreamEnded = true;
                return null;
            }
            // A dependent frame passes only if its PrevFrameId equals the last returned video
            // frame's id. For example, with last id 5, a frame naming 4 or naming none gives null
            // without ending the stream.
            if (rfw.IsDependentFrame() && (!rfw.PrevFrameId.HasValue || rfw.PrevFrameId.Value != this.lastVideoFrameId)) {
                return null;
            }
            if (rfw.IsVideoFrame()) {
                // Updated only for frames actually returned, so once one frame is dropped, later
                // dependent frames that chain from it are dropped too.
                this.lastVideoFrameId = rfw.Id;
            }
            return rfw;
        }
    }
}
