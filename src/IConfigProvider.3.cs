/// <summary>
/// Returns the CommonConfig for the caller described by an ISearchFilter.
/// </summary>
public interface IConfigProvider
{
    Gardalor.Config.CommonConfig GetCommonConfig(ISearchFilter auth);
}
