using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.ClientServer;
using Gardalor.Config;
using Gardalor.IpDevices;
using Gardalor.IpDevices.Storage.Archive;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;
using Gardalor.SelfDiagnostics;
using Gardalor.SelfDiagnostics.Issues;
using Gardalor.Util;
using Gardalor.ActiveDirectory;
using Gardalor.Archiving.InteractiveSearch;

public interface IPatternMatcher
{
    void MatchPatterns(List<IndexatorPattern> patterns, ref List<Gardalor.Analysis.MotionObjectIndex> results);
}
