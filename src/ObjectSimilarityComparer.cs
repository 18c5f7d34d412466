/*
 * Scores two object indexes as a double, appending to a log list and using a supplied color
 * comparison function.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

public delegate double ObjectSimilarityComparer(VideoObjectIndex objIx1,
    VideoObjectIndex patternIx2, List<string> log, System.Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);
