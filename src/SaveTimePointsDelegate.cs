/*
 * Callback receiving a sample frame part link with lists of object and selected links.
 */
using System.Collections.Generic;

using Gardalor.Archiving;

public delegate void SaveTimePointsDelegate(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
