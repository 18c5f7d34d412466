using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gardalor.Analysis;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.CloudIntegration;
using Gardalor.CloudIntegration.DataTransferObjects;
using Gardalor.Config;
using Gardalor.ExternalSystemSync;
using Gardalor.NewArchive;
using Gardalor.RealTimeFrameProviding;

public interface IDisabledFeaturesProvider : Gardalor.IService
{
	DisabledFeaturesInfo DisabledFeaturesInfo { get; }
}
