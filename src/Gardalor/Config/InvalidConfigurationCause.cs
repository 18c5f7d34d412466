namespace Gardalor.Config
{
    /// <summary>
    /// AlternativeStreamVideoFormatNotSelected and InvalidIpAddress share the value 3, so the two
    /// cannot be told apart by value.
    /// </summary>
    public enum InvalidConfigurationCause
    {
        None = 0,
        InvalidDeviceModelId = 1,
        MainStreamVideoFormatNotSelected = 2,
        AlternativeStreamVideoFormatNotSelected = 3,
        InvalidIpAddress = 3,
    }
}
