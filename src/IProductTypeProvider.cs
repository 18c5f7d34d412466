using Gardalor;

/// <summary>
/// Gives the product type of the running edition and the features its licence turns off.
/// </summary>
public interface IProductTypeProvider : IService
{
    ArchiveRequestSource ProductType { get; }

    DisabledFeaturesInfo DisabledFeaturesInfo { get; }
}
