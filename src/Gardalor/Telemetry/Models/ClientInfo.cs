/*
 * Captures a one-time telemetry snapshot of a client: the constructor stores the given IDs and
 * grid list, wraps the local config in a LocalConfigInfo, asks the environment service for screen
 * data points, formats the logging time as a string and reads the trial flag. The environment
 * service is used only to fill ScreenSizes and is marked non-serialized, so it is not serialized
 * with the data.
 */
using System;
using System.Collections.Generic;
using Gardalor.Config;

namespace Gardalor.Telemetry.Models
{
    [Serializable]
    [GardalorSerializable]
    internal class ClientInfo
    {
        [NonSerialized]
        private readonly IEnvironmentInfo _platformEnvironmentService;

        public ClientInfo(
            LocalConfig localConfig,
            Guid computerId,
            Guid serverId,
            List<GridInfo> gridsAndUsedCells,
            DateTime loggingTime,
            IEnvironmentInfo platformEnvironmentService)
        {
            _platformEnvironmentService = platformEnvironmentService;
            LocalConfigInfo = new LocalConfigInfo(localConfig);
            ComputerId = computerId;
            ServerId = serverId;
            // Must run after the service field is assigned above, because GetScreenSizes reads
            // that field.
            ScreenSizes = GetScreenSizes();
            GridsAndUsedCells = gridsAndUsedCells;
            LocalConfigurationApplyTimeUtc = loggingTime.ToString(DateTimeFormats.DateTimeMillisFormat);
            IsDemo = AppEnvironment.IsTrialExpired;
        }

        public LocalConfigInfo LocalConfigInfo { get; }

        public Guid ComputerId { get; }

        public Guid ServerId { get; }

        public IEnumerable<double[]> ScreenSizes { get; }

        [Obsolete]
        public Dictionary<GridTypes, int> GridsAndUsedCellsCount { get; }

        public List<GridInfo> GridsAndUsedCells { get; }

        public string LocalConfigurationApplyTimeUtc { get; }

        public bool IsDemo { get; }

        private IEnumerable<double[]> GetScreenSizes()
        {
            return _platformEnvironmentService.GetDataPoints();
        }
    }
}
