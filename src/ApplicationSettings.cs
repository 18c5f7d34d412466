using Gardalor;

/// <summary>
/// The product's edition info and the features it has disabled, as ProductContext reads them and
/// ProductTypeInfoProvider gives them.
/// </summary>
public interface ApplicationSettings : IService
{
    EndpointSettings ProductTypeInfo { get; }

    DisabledFeatures2 DisabledFeaturesInfo { get; }
}
