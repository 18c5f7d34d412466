/*
 * Read-only link between a motion object index and a named color with its color distance.
 */
using Gardalor.Analysis;
using System.Windows;

public interface IMotionObjectInfo
{
	MotionObjectIndex ObjectIndex { get; }
	double ColorDistance { get; }
	string ColorName { get; }
}
