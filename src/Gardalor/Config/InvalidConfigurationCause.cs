namespace Gardalor.Config
{
    /// <summary>
    /// Names why a configuration is invalid, and None is zero for a valid one.
    /// </summary>
    public enum InvalidConfigurationCause
    {
        None = 0,
        InvalidDeviceModelId = 1,
        MainStreamVideoFormatNotSelected = 2,
        AlternativeStreamVideoFormatNotSelected = 3,
        InvalidIpAddress = 4,
    }
}
