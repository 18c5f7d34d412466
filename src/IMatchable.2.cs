/// <summary>
/// Contract that compares one IMatchable against another and returns whether they match.
/// </summary>
public interface IMatchable
{
    bool Matches(IMatchable stateChecker);
}
