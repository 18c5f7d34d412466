public interface IEndpointProvider {
    System.Net.IPEndPoint GetLocalEndpoint();
    System.String GetHostName();
}
