internal interface IServerInfoChecker {
    System.Boolean IsCompatible(Gardalor.ClientServer.ServerInfo serverInfo);
    System.String GetIncompatibilityReason(Gardalor.ClientServer.ServerInfo serverInfo);
}
