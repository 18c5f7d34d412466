/*
 * Delegate that scores an object index against a pattern index as a double, taking a log list and
 * a color comparison function.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

public delegate double ObjectMatchScorer(VideoObjectIndex objIx1, VideoObjectIndex patternIx2, List<string> log, Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);
