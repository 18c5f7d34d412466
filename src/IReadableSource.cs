/*
 * Internal source that hands out a ByteReader or attempts a read. The read reports success as a
 * bool and passes the result through an out parameter.
 */
using Gardalor.DirectView.Base;

internal interface IReadableSource
{
    ByteReader GetReader();
    bool TryRead(out ReadOutput output);
}
