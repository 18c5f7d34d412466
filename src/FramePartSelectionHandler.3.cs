/*
 * Delegate signature passing one sample frame part link together with two lists of such links.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
