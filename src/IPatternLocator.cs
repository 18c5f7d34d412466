using System.Collections.Generic;
using Gardalor.Archiving;

public interface IPatternLocator
{
	int FindPositionForPattern(FramePartLink newPattern, List<FramePartLink> patterns);
}
