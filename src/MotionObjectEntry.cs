/*
 * Immutable record of one detected motion object: its region, the time it was seen and its object
 * index.
 */
using System;
using System.Drawing;
using Gardalor.Analysis;

public class MotionObjectEntry
{
    public readonly RectangleF Region;
    public readonly DateTime Timestamp;
    public readonly MotionObjectIndex ObjectIndex;

    public MotionObjectEntry(RectangleF region, DateTime timestamp, MotionObjectIndex objectIndex)
    {
        Region = region;
        Timestamp = timestamp;
        ObjectIndex = objectIndex;
    }
}
