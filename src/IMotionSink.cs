using System.Collections.Generic;

/// <summary>
/// Defines a sink that receives a channel's motion grid data together with zones and levels.
/// </summary>
public interface IMotionSink
{
    void SendMotionData(int channel, int width, int height, int cellWidth, int cellHeight, byte[] data, List<int> zones, List<int> levels);
}
