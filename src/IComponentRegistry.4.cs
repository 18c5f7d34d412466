/// <summary>
/// Registers IRegistrableComponent types either by type alone or together with a ComponentInstance.
/// </summary>
public interface IComponentRegistry
{
    void RegisterComponent<T>() where T : IRegistrableComponent;
    void RegisterComponentInstance<T>( ComponentInstance instance ) where T : IRegistrableComponent;
}
