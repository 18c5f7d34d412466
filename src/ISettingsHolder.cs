/// <summary>
/// The network settings component that IServiceFactoryHub hands out; no caller reads its members.
/// </summary>
public interface ISettingsHolder
{
}
