public interface ICloudUserInfoProvider : Gardalor.IService {
    System.Boolean IsConnected { get; }
    System.Boolean IsAuthorized { get; }
    Gardalor.CloudIntegration.DataTransferObjects.CloudUserConnectionInformation GetConnectionInfo();
    System.Boolean HasPermission(System.String permission);
}
