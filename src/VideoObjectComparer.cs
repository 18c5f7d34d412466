/*
 * Delegate that scores two video object indexes as a double. It also receives a string list for
 * log lines and a colour comparison function that takes six bytes and two colour clusters.
 */
using System;
using System.Collections.Generic;
using Gardalor.Analysis;

#pragma warning disable 1591
#pragma warning disable 1591
public delegate double VideoObjectComparer(VideoObjectIndex objIx1, VideoObjectIndex patternIx2, List<string> log, Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);
#pragma warning restore 1591
