/*
 * Processes a rectangular block of a byte buffer, given its offset, size, stride, and row and
 * column lists.
 */
using System.Collections.Generic;

public interface IBlockProcessor
{
    void Process(int offsetX, int offsetY, int width, int height, int stride, byte[] data, List<int> rows, List<int> columns);
}
