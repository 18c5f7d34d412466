using Gardalor.ClientServer.WebSockets;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IConnectionLoadInfo
{
	/// <summary>
	/// Load is exposed both as a numeric factor and as a discrete overload status.
	/// </summary>
	double LoadFactor { get; }

	ConnectionOverloadStatus OverloadStatus { get; }
}
