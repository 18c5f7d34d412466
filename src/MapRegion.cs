/*
 * Holds one region: Rect bounds, an id taken from an event Guid, an ObjectClassifier Kind, a
 * MotionMap, an index and an index list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Gardalor.Analysis;

class MapRegion
{
    public readonly Guid Id; public Rect Bounds; public ObjectClassifier
        Kind; private List<int> _indices; public List<int> Indices
    {
        get { return _indices; }
        set { _indices = value; }
    }
    public MapRegion(Rect roi, Guid eventGuid)
    { Id = eventGuid; Bounds = roi; }
    public MotionMap Map; public int Index;
}
