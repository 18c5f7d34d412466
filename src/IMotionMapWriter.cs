/*
 * Writes a byte motion map for a rectangle with stride, plus two integer lists.
 */
using System.Collections.Generic;

public interface IMotionMapWriter
{
    void WriteMotionMap(int x, int y, int width, int height, int stride, byte[] map,
    List<int> firstList, List<int> secondList);
}
