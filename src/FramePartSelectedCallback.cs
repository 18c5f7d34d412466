/*
 * Delegate type receiving one sample FramePartLink, a full list of links and a selected list.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public delegate void FramePartSelectedCallback(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
