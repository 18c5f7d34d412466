/*
 * Callback shape taking one sample frame part link plus two lists of links.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public delegate void FramePartSelectionHandler(
        FramePartLink sample,
        List<FramePartLink> objects,
        List<FramePartLink> selected);
