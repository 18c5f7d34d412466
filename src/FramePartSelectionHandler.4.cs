/*
 * Delegate taking one link and two lists of links and returning nothing, so a handler reports back
 * only through its arguments or side effects.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
