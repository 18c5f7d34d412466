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

public interface ILoggedService : IService
{
    IMcLogger Logger { get; }

}
