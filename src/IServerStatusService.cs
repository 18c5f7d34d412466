/*
 * Service reporting server identity, client limit, state, total and used licence parameters, and
 * connection information.
 */
using System;

using Gardalor;
using Gardalor.Config;

public interface IServerStatusService : IService
{
	Guid GetServerId();

	int GetMaxClients();

	ServerStates GetServerState();

	LicParams GetTotalLicParams();

	LicParams GetUsedLicParams();

	IArchiveReaderService GetConnectionInfo();
}
