/// <summary>
/// Named feature state in which IsEnabled is the only settable flag; the other five flags are
/// read-only.
/// </summary>
internal interface IFeatureFlags
{
    string FeatureName { get; }

    bool IsEnabled { get; set; }
    bool IsSupported { get; }
    bool IsLicensed { get; }
    bool IsActive { get; }
    bool IsRecording { get; }
    bool IsMuted { get; }
}
