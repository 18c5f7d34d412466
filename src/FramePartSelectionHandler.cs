/*
 * Callback signature that receives a sample part, all candidate parts and the selected parts.
 */
using System.Collections.Generic;

using Gardalor.Archiving;

public delegate void FramePartSelectionHandler(FramePartLink sample, List<FramePartLink> objects, List<FramePartLink> selected);
