namespace Gardalor.CloudIntegration.DataTransferObjects
{
    /// <summary>
    /// The cloud account as the cloud service returns it after a system's information is updated.
    /// </summary>
    public interface ICloudAccountInfo
    {
    }
}
