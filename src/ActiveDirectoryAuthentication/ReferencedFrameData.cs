/*
 * Frame data that holds its own reference to shared raw frame data and releases it on Dispose.
 */
namespace ActiveDirectoryAuthentication
{
    using System;
    using System.Drawing;

    using GisLogging;

    public class ReferencedFrameData : ReferencedFrameDataBase
    {
        private readonly RawFrameData _rawData;

        public ReferencedFrameData(DateTime timeStamp, Size frameSize, int streamIndex, int frameIndex, RawFrameData rawData)
            : base(timeStamp, frameSize, streamIndex, frameIndex)
        {
            // Takes a new reference instead of storing the caller's, so this object and the caller
            // dispose their references independently.
            _rawData = rawData.CreateReference();
        }

        public override IFrameSnapshotReader CreateSnapshotReader()
        {
            return new FrameSnapshotReader(_rawData);
        }

        public override Gardalor.IReferencedData CreateReferencedCopy()
        {
            // The copy's constructor takes a further reference to the same raw data, so the copy
            // owns a reference of its own.
            return new ReferencedFrameData(GetTimeStamp(), FrameSize, GetStreamIndex(), GetFrameIndex(), _rawData);
        }

        public override void Dispose()
        {
            _rawData.Dispose();
            base.Dispose();
        }
    }
}
