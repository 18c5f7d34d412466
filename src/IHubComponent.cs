/// <summary>
/// The hub component that IServiceFactoryHub hands out; no caller reads its members.
/// </summary>
public interface IHubComponent
{
}
