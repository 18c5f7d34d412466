/*
 * Fixes DataBuffers to Byte[] buffers and passes buffersCount unchanged to the base constructor.
 */
using System;
namespace Gardalor.RealTimeFrameProviding
{
    public class BytesBuffers : DataBuffers<Byte[]>
    {
        public BytesBuffers(Int32 buffersCount) : base(buffersCount) { }
    }
}
