/*
 * Thinning settings for one archive layer. All values are nullable, so each can be left unset, and
 * a SettingsChanged event serves listeners.
 */
using System;

namespace Gardalor.Config
{
    public interface IArchiveLayerThinningSettings
    {
        event Action SettingsChanged;

        bool?   LayerEnabled           { get; set; }
        double? NullableMaxDeepnessInDays     { get; set; }
        double? NullableRequiredFps           { get; set; }
    }
}
