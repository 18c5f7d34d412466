/*
 * Compares one frame part link against a list of other links and returns an int.
 */
#region

using System.Collections.Generic;
using Gardalor.Archiving;

#endregion

public interface IFramePartLinkComparer
{
    int CompareFramePartLinks(FramePartLink link,List<FramePartLink> otherLinks );
}
