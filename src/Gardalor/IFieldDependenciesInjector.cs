namespace Gardalor
{
    /// <summary>
    /// Fills an object's fields marked [InjectableField] with the services that the container holds
    /// for their types (AutofacFieldInjector).
    /// </summary>
    public interface IFieldDependenciesInjector : IService
    {
        void InjectDependencies(object sourceObject);
    }
}
