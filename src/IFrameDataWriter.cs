/*
 * Writes a rectangular region of bytes using a stride, along with row and column index lists.
 */
using System.Collections.Generic;

public interface IFrameDataWriter
{
    void WriteRegion(int x, int y, int width, int height, int stride, byte[] data, List<int> rows, List<int> columns);
}
