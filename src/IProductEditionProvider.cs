/*
 * Service that exposes a product edition value.
 */
using Gardalor;
using Gardalor.Config;

public interface IProductEditionProvider : IService
{
    ProductEditions ProductEdition { get; }
}
