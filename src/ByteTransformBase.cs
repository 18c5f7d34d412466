/// <summary>
/// Defines a pair of Encode and Decode operations on reusable byte arrays; the identity variant
/// returns the array it receives in both directions.
/// </summary>
public abstract class ByteTransformBase
{
    public abstract Gardalor.ReusableArray<byte> Encode(Gardalor.ReusableArray<byte> data);

    public abstract Gardalor.ReusableArray<byte> Decode(Gardalor.ReusableArray<byte> data);
}
public class IdentityByteTransform : ByteTransformBase
{
    public override Gardalor.ReusableArray<byte> Encode(Gardalor.ReusableArray<byte> data)
    {
        return data;
    }

    public override Gardalor.ReusableArray<byte> Decode(Gardalor.ReusableArray<byte> data)
    {
        return data;
    }
}
