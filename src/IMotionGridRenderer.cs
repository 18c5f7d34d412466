/*
 * Draws a grid of columns by rows over a byte buffer given by width, height and stride, using two
 * lists of cell indices.
 */
using System.Collections.Generic;

public interface IMotionGridRenderer
{
    void DrawMotionGrid(int width, int height, int columns, int rows, int stride, byte[] data, List<int> firstCells, List<int> secondCells);
}
