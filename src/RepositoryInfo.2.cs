/// <summary>
/// Immutable record of a repository name, branch and last commit hash; ToString joins them with
/// colons, so A, dev and ab12 give 'A:dev:ab12'.
/// </summary>
public class RepositoryInfo
{
    private readonly string _repositoryName;
    private readonly string _branchName;
    private readonly string _lastCommitHash;

    public RepositoryInfo(string repName, string branchName, string lastCommitSha)
    {
        _repositoryName = repName;
        _branchName = branchName;
        _lastCommitHash = lastCommitSha;
    }

    public string RepositoryName => _repositoryName;

    public string BranchName => _branchName;

    public string LastCommitHash => _lastCommitHash;

    public override string ToString() =>
        $"{RepositoryName}:{BranchName}:{LastCommitHash}";
}
