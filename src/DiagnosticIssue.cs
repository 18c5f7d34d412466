using Gardalor.SelfDiagnostics.Issues;

/// <summary>
/// Самодиагностическая проблема, как её передают источники обработчикам проблем.
/// </summary>
public class DiagnosticIssue : IssueEventArgs
{
    public DiagnosticIssue(IssueCode code) : base(code)
    {
    }
}
