using System;

public interface IStreamReader
{
    /// <summary>
    /// Defaults read the stream with count 5 from offset 0 when a caller gives no values.
    /// </summary>
    IStreamWriter ParseStream(System.IO.Stream stream, Int32 count = 5, Int32 offset = 0);
}
