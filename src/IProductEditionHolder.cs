using Gardalor;

// ReSharper disable once CheckNamespace
public interface IProductEditionHolder : IService
{
	/// <summary>
	/// Read-only edition value of type Config.ProductEditions.
	/// </summary>
	Gardalor.Config.ProductEditions ProductEdition { get; }
}
