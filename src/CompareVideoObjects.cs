/// <summary>
/// Signature for scoring a video object index against a pattern index as a double, with a list for
/// log lines and a caller-supplied color comparer.
/// </summary>
public delegate double CompareVideoObjects(
    Gardalor.Analysis.VideoObjectIndex objIx1,
        Gardalor.Analysis.VideoObjectIndex patternIx2,
        System.Collections.Generic.List<string> log,

        System.Func<byte, byte, byte, byte, byte, byte, Gardalor.Analysis.ColorCluster, Gardalor.Analysis.ColorCluster, double> compareColors
    );
