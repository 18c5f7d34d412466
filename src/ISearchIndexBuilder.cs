using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.ConfigProviding.Requests.Server.ArchiveInfo;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface ISearchIndexBuilder
{
    /// <summary>
    /// The index list is passed by ref, so the method may replace the list as well as fill it.
    /// </summary>
    void CollectPatterns(List<IndexatorPattern> patterns, ref List<Gardalor.Analysis.MotionObjectIndex> indexes);
}
