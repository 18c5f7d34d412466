using System;
using Gardalor.Frames;
using Gardalor.Frames.Video;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// A frame as it travels through the server: the undecoded frame with its id, the id of the
    /// frame it depends on and how many frames back its chain reaches. Holders share one wrapper
    /// and count themselves on its bytes (UndecodedRefData): GetCopy and the
    /// Add/DelConsumersForIEnumerable pair retain and release them.
    /// </summary>
    public class RawFrameWrapper
    {
        /// <summary>
        /// Written in place of the first dependency's sequence id by the newer serialized layout;
        /// the real dependency count follows it.
        /// </summary>
        public static readonly Guid MarkerOfNewFormat = new Guid("5A1E0F3C-7B42-4D96-9C1E-2F8B6A4D0E71");

        public FrameId Id;

        public RawFrame Frame { get; set; }

        /// <summary>
        /// The frame this one depends on; null for a frame that needs no other to be decoded.
        /// </summary>
        public FrameId? PrevFrameId { get; set; }

        /// <summary>
        /// How many frames before this one its decoding needs, back to the key frame.
        /// </summary>
        public int DependenciesCount { get; set; }

        public bool IsSourceStreamHasBFrames { get; set; }

        public DateTime ReceivedTime { get; set; }

        public DateTime TimeStamp
        {
            get { return Frame.TimeStamp; }
            set { Frame.TimeStamp = value; }
        }

        public IReferencedBytes UndecodedRefData
        {
            get { return Frame.UndecodedRefData; }
            set { Frame.UndecodedRefData = value; }
        }

        public FrameTypes FrameType
        {
            get { return Frame.FrameType; }
        }

        public FrameEncodingFormats EncodingFormat
        {
            get { return Frame.EncodingFormat; }
        }

        public static RawFrameWrapper CreateFromRawFrame(RawFrame frame)
        {
            if (frame == null)
                throw new ArgumentNullException("frame");
            return new RawFrameWrapper { Frame = frame, ReceivedTime = DateTime.UtcNow };
        }

        /// <summary>
        /// The frame's bytes as a muxer or other outside consumer needs them: a key frame that
        /// carries its decoder init data (SPS/PPS and the like) separately gets it in front of its
        /// bytes, in a block taken from memoryManager; any other frame gives its own bytes.
        /// </summary>
        public IReferencedBytes GetRawDataForExternalSystems(IBytesMemoryManager memoryManager)
        {
            var initData = GetSpecInitData();
            var data = UndecodedRefData;
            if (initData == null || initData.Length == 0)
                return data;
            var result = memoryManager.CreateReferencedBytes(initData.Length + data.Length);
            Buffer.BlockCopy(initData, 0, result.Buffer, result.Offset, initData.Length);
            Buffer.BlockCopy(data.Buffer, data.Offset, result.Buffer, result.Offset + initData.Length, data.Length);
            return result;
        }

        private byte[] GetSpecInitData()
        {
            var h264 = Frame as RawH264IFrame;
            if (h264 != null)
                return h264.SpecInitData;
            var hevc = Frame as RawHevcIFrame;
            if (hevc != null)
                return hevc.SpecInitData;
            var mpeg4 = Frame as RawMPEG4IFrame;
            return mpeg4 != null ? mpeg4.SpecInitData : null;
        }

        public byte[] GetAdditionalData()
        {
            return Frame.AdditionalData;
        }

        public void SetAdditionalData(byte[] additionalData)
        {
            Frame.AdditionalData = additionalData;
        }
    }
}
