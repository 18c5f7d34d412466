using System;
using System.Windows;
using Gardalor;
using Archiving = Gardalor.Archiving;
using Config = Gardalor.Config;
using NewArchive = Gardalor.NewArchive;
using RealTimeFrameProviding = Gardalor.RealTimeFrameProviding;

public interface ITimestampProvider
{
    /// <summary>
    /// Returns null when no timestamp is available.
    /// </summary>
    DateTime? GetTimestamp();
}
