/// <summary>
/// Handler that receives diagnostics records one at a time.
/// </summary>
public interface IDiagnosticsHandler
{
	void Handle(DiagnosticsRecord record);
}
