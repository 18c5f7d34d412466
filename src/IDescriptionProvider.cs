using Gardalor;

public interface IDescriptionProvider : IService
{
    string Description { get; }
}
