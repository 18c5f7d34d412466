/// <summary>
/// Contract with a single method, GetConnection, which returns a _paO4ITvnMuTLYR4tYMjuWSCc1OA.
/// </summary>
public interface IConnectionProvider {
	_paO4ITvnMuTLYR4tYMjuWSCc1OA GetConnection();
}
