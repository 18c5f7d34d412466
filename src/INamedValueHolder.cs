using Gardalor;

// ReSharper disable once CheckNamespace
public interface INamedValueHolder : IService
{
	/// <summary>
	/// Label can be assigned; Description is read-only on this contract.
	/// </summary>
	string Label { get; set; }

	string Description { get; }
}
