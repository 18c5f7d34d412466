using System;

namespace Gardalor.Config
{
    /// <summary>
    /// Что видит пользователь и где он элементами будет управлять
    /// </summary>
    [Serializable]
    [GardalorSerializable]
    public enum GridModes
    {
        MonitoringGrid = 0,
        ArchiveGrid = 1,
        AlarmGrid = 2,
        RemoteClientGrid = 3,
        RemoteClientGridConfigurator = 4,
        LocalViewsEditorGrid = 5,
        ArchiveFragmentsModeGrid = 6,
        OverviewGrid = 7
    }
}
