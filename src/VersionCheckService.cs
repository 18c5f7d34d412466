/*
 * Checks whether a server matches this client. The product name must equal the plugin descriptor's
 * Name, and the protocol version must equal its Description, both compared case-insensitively. At
 * most one warning is produced, in this order of priority: missing server address, product
 * mismatch, then protocol mismatch.
 */
using System;

using Gardalor;
using Gardalor.ClientServer;

public class VersionCheckService : IService, IAuthTokenProvider
{
	public CompatibilityResult RequestAuthToken(IPluginDescriptor pluginDescriptor, 
												string productName, 
												string serverAddress, 
												string protocolVersion, 
												string serverVersion)
	{
		string version = protocolVersion;
		string expectedVersion = pluginDescriptor.Description;

		var productNameString = productName;
		// Null is compared as empty, but the raw productName is still what gets passed to
		// GetProductInfo below.
		if (productName == null) {
			productNameString = string.Empty;
		}

		string expectedName = pluginDescriptor.Name;
		var stringComparison = StringComparison.InvariantCultureIgnoreCase;
		// A null or empty protocol version never counts as correct, even if the expected value is
		// also empty.
		bool isProtocolVersionCorrect = !string.IsNullOrEmpty(version) && string.Compare(version, expectedVersion, stringComparison) == 0;
		bool isServerVersionCorrect = string.Compare(productNameString, expectedName, stringComparison) == 0;

		var serverProductInfo = ProductInfoFormatter.GetProductInfo(ProductTypeRegistry.ProductTypeProvider, productName);
		var currentDistrVersion = ProductInfoFormatter.GetProductInfo(ProductTypeRegistry.ProductTypeProvider);

		string warning = string.Empty;
		if (string.IsNullOrEmpty(serverAddress)) {
			warning = Localization.Strings.GUI.AutoUpdate.ServerDisconnected;
		}
		else if (!isServerVersionCorrect) {
			warning = string.Format(Localization.Strings.GUI.AutoUpdate.DifferentTypesWarningConf, currentDistrVersion, serverProductInfo, serverVersion);
		}
		else if (!isProtocolVersionCorrect) {
			warning = string.Format(Localization.Strings.GUI.AutoUpdate.ConfIncorrectProtocolVersion, currentDistrVersion, serverProductInfo, serverVersion);
		}

		// IsCompatible reflects only the product-name match. A protocol mismatch yields a warning
		// while still returning true.
		return new CompatibilityResult(isServerVersionCorrect, warning);
	}
}
