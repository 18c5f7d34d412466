using Gardalor;

public interface IServerAddressProvider : IService
{

    string Address { get; set; }
    string DisplayName { get; }
}
