using System;
using System.Collections.Generic;
using Gardalor.Analysis;

/// <summary>
/// Delegate функции сравнения двух объектов
/// (цветовые метрики, площади, композиция и т. п.) и выдачи оценки соответствия.
/// </summary>
public delegate double ObjectMatchEvaluator(VideoObjectIndex objIx1, VideoObjectIndex patternIx2, List<string> log, Func<byte, byte, byte, byte, byte, byte, ColorCluster, ColorCluster, double> compareColors);
