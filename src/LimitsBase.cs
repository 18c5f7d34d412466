/// <summary>
/// Holds two shared limits as public integer constants.
/// </summary>
public abstract class LimitsBase
{
    public const int MaxItemCount = 350;
    public const int MaxVoiceLanguages = 4;
}
