// ReSharper disable once CheckNamespace
public interface ICountProvider
{
	/// <summary>
	/// Read-only count; this contract gives no way to change it.
	/// </summary>
	int Count { get; }
}
