/*
 * Service reporting the current ProductEditions value.
 */
using Gardalor;
using Gardalor.Config;

public interface IProductEditionService : IService
{
    ProductEditions ProductEdition { get; }
}
