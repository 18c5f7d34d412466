/*
 * Contract returning an int position for one FramePartLink within a list of links.
 */
using System.Collections.Generic;
using Gardalor.Archiving;

public interface IFramePartIndexer
{
    int FindIndex(FramePartLink sample, List<FramePartLink> samples);
}
