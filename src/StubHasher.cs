/*
 * Defines a reversible byte-buffer transform pair, DoHash and Dehash, over ReusableArray<byte>;
 * IdentityBufferTransform returns the same buffer from both, leaving data unchanged.
 */
using Gardalor;
using Gardalor.RealTimeFrameProviding;
using Gardalor.Util;

public abstract class BufferTransform
{
    public abstract ReusableArray<byte> DoHash(ReusableArray<byte> data);

    public abstract ReusableArray<byte> Dehash(ReusableArray<byte> data);
}

public class IdentityBufferTransform : BufferTransform
{
    public override ReusableArray<byte> DoHash(ReusableArray<byte> data)
    { return data; }

    public override ReusableArray<byte> Dehash(ReusableArray<byte> data)
    { return data; }
}
