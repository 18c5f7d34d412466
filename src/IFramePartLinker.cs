using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePartLinker
{
    int LinkParts(FramePartLink link, List<FramePartLink> links);
}
