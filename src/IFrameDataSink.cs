/*
 * Receives one frame's raw bytes together with its dimensions, stride, format, size, and lists of
 * offsets and lengths.
 */
using System.Collections.Generic;

public interface IFrameDataSink
{
    void PushFrameData(int width, int height, int stride, int format, int size, byte[] data, List<int> offsets, List<int> lengths);
}
