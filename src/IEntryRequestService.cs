/// <summary>
/// Service that creates a request for a service info from four string values.
/// </summary>
public interface IEntryRequestService : Gardalor.IService {
    IRequest CreateRequest(IServiceInfo service, string value1, string value2, string value3, string value4);
}
