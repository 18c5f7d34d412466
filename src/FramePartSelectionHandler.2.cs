/*
 * Callback signature taking one sample FramePartLink plus two separate lists of FramePartLink
 * values.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
