/*
 * Abstract contract: split an object into byte pieces, count pieces from a header, and rebuild it.
 */
using Gardalor;
using System.Collections.Generic;
public abstract class PayloadCodec
{
	public abstract List<ReusableArray<byte>> Encode(object obj);

	public abstract int GetPieceCount(ReusableArray<byte> header);

	public abstract object Decode(List<ReusableArray<byte>> pieces);
}
