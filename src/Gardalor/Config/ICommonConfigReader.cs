/*
 * Reads the CommonConfig and signals server-side config changes through two events, one of them
 * for critical changes.
 */
using Gardalor.Log;
using System;

namespace Gardalor.Config
{
    public interface ICommonConfigReader : IService
    {
        event Action ConfigOnServerChangedCritical;
        event Action ConfigOnServerChanged;

        bool ConfigExists { get; }
        CommonConfig GetCommonConfig();
    }
}
