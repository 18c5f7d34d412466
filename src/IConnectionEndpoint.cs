public interface IConnectionEndpoint : Gardalor.IService
{
    string Address { get; set; }
    string Label { get; }
    void Reconnect();
    
}
