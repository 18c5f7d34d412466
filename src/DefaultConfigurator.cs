/// <summary>
/// Реестр самодиагностических проблем по умолчанию
/// </summary>
public sealed class DefaultConfigurator : IssueRegistryBase
{
}
