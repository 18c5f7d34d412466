using System;
using System.Security.Principal;
using Gardalor;
using Gardalor.ClientServer;

// ReSharper disable once CheckNamespace
// ReSharper disable once InconsistentNaming
public interface IServerStateManager : IService
{

	/// <summary>
	/// State can be assigned directly, while SetStateCode takes a plain integer code instead.
	/// </summary>
	ServerStates State { get; set; }

	// ReSharper disable once InconsistentNaming
	ServerStateSaveable StateSaveable { get; }

	void Start();

	void SetStateCode(int code);

	void Stop();

	void RequestAccess(ServerStateAccess access);

	void Reset();

	void ExecuteWithAccess(ServerStateAccess access, Action action);
}
