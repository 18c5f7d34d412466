/// <summary>
/// Возможности продукта, отключенные его редакцией или лицензией.
/// </summary>
public interface DisabledFeaturesInfo
{
	bool IsFeature1Disabled { get; }

	bool IsFeature2Disabled { get; }

	bool IsFeature3Disabled { get; }

	bool IsFeature4Disabled { get; }

	bool IsFeature5Disabled { get; }

	bool IsFeature6Disabled { get; }

	bool IsJuniorAdminDisabled { get; }

	bool IsFeature7Disabled { get; }

	bool IsUserBlockingDisabled { get; }

	bool IsConfigurableAccessToPlansDisabled { get; }

	bool IsConfigurableAccessToAnaliticsDisabled { get; }

	bool IsFeature8Disabled { get; }

	bool IsFeature9Disabled { get; }
}
