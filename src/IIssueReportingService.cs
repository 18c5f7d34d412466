using Gardalor;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using System;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using ActiveDirectory = Gardalor.ActiveDirectory;
using Analysis = Gardalor.Analysis;
using Archiving = Gardalor.Archiving;
using ClientServer = Gardalor.ClientServer;
using Config = Gardalor.Config;
using ConfigProviding = Gardalor.ConfigProviding;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;
using SelfDiagnostics = Gardalor.SelfDiagnostics;

/// <summary>
/// The reporting service is an IIssueReporter and adds ClearIssue. Code holding only an
/// IIssueReporter cannot clear issues.
/// </summary>
public interface IIssueReportingService
    : IService,
    IDisposable,
    IIssueReporter
{
    void ClearIssue(
        SelfDiagnostics.Issues.IssueCode code);
}
