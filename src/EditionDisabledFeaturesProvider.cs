/*
 * Maps the edition reported by the injected edition provider to a fixed DisabledFeatures2
 * instance. The edition is read from the provider again on every call, so the result follows the
 * provider's current answer.
 */
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
internal class EditionDisabledFeaturesProvider : IService, IDisabledFeaturesSource, IFeatureStatusService
{
	private readonly IProductEditionProvider _productEditionProvider;

	/// <summary>
	/// The map is built once per provider, and every call for an edition returns the same instance.
	/// An edition that is not one of these three keys makes the indexer throw KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<ProductEditions, DisabledFeatures2> _disabledFeaturesInfos = new Dictionary<ProductEditions, DisabledFeatures2>
	{
		{
			ProductEditions.Lite,
			new EnabledFeatureFlags()
		},
		{
			ProductEditions.Ultra2019,
			new DisabledFeatureFlags()
		},
		{
			ProductEditions.Ultra,
			new DisabledFeatureFlags()
		}
	};

	public DisabledFeatures2 DisabledFeaturesInfo => _disabledFeaturesInfos[ProductEdition];

	/// <summary>
	/// The features the server's workers check (Active Directory sign-in among them): those of the edition.
	/// </summary>
	public DisabledFeatures2 GetDisabledFeaturesInfo() => DisabledFeaturesInfo;

	private ProductEditions ProductEdition => _productEditionProvider.ProductEdition;

	public EditionDisabledFeaturesProvider(IProductEditionProvider hardcodedConfig)
	{
		_productEditionProvider = hardcodedConfig;
	}
}
