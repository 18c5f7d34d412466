/// <summary>
/// Factory method producing a traffic counter.
/// </summary>
public interface IProductFactory
{
	TrafficCounter CreateProduct();
}
