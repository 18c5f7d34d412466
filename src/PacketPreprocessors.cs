/*
 * Defines a byte-array encode/decode contract and an identity implementation whose Encode and
 * Decode both return the given array unchanged.
 */
using Gardalor;

public abstract class ByteArrayTransformer
{
    public abstract ReusableArray<byte> Encode(ReusableArray<byte> data);
    
    public abstract ReusableArray<byte> Decode(ReusableArray<byte> data);            
}

public class PassThroughTransformer : ByteArrayTransformer
{
    public override ReusableArray<byte> Encode(ReusableArray<byte> data)
    {
        return data;
    }

    public override ReusableArray<byte> Decode(ReusableArray<byte> data)
    {
        return data;
    }
}
