/*
 * Reports whether a server is compatible and, through a separate call, gives the incompatibility
 * reason as text.
 */
using Gardalor.ClientServer;

interface IServerCompatibilityChecker {
	bool IsCompatible(ServerInfo serverInfo);
	string GetIncompatibilityReason(ServerInfo serverInfo);
}
