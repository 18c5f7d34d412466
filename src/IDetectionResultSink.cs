/*
 * Receives detections for a channel: the frame's dimensions, stride, format and bytes, plus id and
 * class lists.
 */
using System.Collections.Generic;

public interface IDetectionResultSink
{
    void SubmitDetections(int channel, int width, int height, int stride, int format, byte[] frameData,
        List<int> ids, List<int> classes);
}
