/*
 * Mutable snapshot of one server's health, filled one property at a time. It carries version,
 * edition and state text, archive figures, uptime, RAM, CPU and thread figures, client and camera
 * lists and a problems summary. The lists and Problems stay null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.Monitoring
{
    [Serializable]
    [GardalorSerializable]
    public class ServerMonitoringInfo
    {
        public string ServerVersion { get; set; }
        public string ServerEdition { get; set; }
        public string ServerState { get; set; }
        public double ArchiveSizeMb { get; set; }
        public double ArchiveWriteSpeedMBps { get; set; }
        public double ArchiveDepthDays { get; set; }
        public double UptimeHours { get; set; }
        public double RamMb { get; set; }
        public double Cpu { get; set; }
        public int Threads { get; set; }
        public bool IsReplicationServer { get; set; }
        public List<ConnectedClientInfo> Clients { get; set; }
        public List<CameraStatistic> Cameras { get; set; }
        public ServerProblemsInfo Problems { get; set; }
    }
}
