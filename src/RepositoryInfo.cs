/// <summary>
/// Immutable name, branch and last commit hash of one repository, as parsed by GitInfoReporter.
/// </summary>
public class RepositoryInfo
{
    private readonly string _repName;
    private readonly string _branchName;
    private readonly string _lastCommitHash;

    public RepositoryInfo(string repName, string branchName, string lastCommitHash)
    {
        _repName = repName;
        _branchName = branchName;
        _lastCommitHash = lastCommitHash;
    }

    public string RepName => _repName;
    public string BranchName => _branchName;
    public string LastCommitHash => _lastCommitHash;

    /// <summary>
    /// Joins the parts with colons: ("A", "b", "c") gives "A:b:c", the form logged for each
    /// repository.
    /// </summary>
    public override string ToString() => string.Concat(RepName, ":", BranchName, ":", LastCommitHash);
}
