/// <summary>
/// Contract with two boolean checks, each taking a level number and a name.
/// </summary>
public interface ILevelChecker
{
	bool IsValidLevel(int level, string name);
	bool IsAllowedLevel(int level, string name);
}
