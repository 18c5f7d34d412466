/// <summary>
/// Registers component types either directly or through a factory.
/// </summary>
public interface IComponentRegistry {
    void RegisterType<T>() where T : IComponent;

    void RegisterFactory<T>(IComponentFactory factory) where T : IComponent;
}
