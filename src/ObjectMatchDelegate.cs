using Gardalor.Analysis;
using System;
using System.Collections.Generic;

/// <summary>
/// Функтор, использующийся для сравнения объекта с образцом.
/// </summary>
public delegate double ObjectMatchDelegate(VideoObjectIndex objIx1, VideoObjectIndex patternIx2,
    List<string> log, Func<byte, byte, byte, byte, byte, byte, Gardalor.Analysis.ColorCluster, Gardalor.Analysis.ColorCluster, double> compareColors);
