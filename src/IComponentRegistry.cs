/*
 * Registers components by RegistrationModule type, either directly or with a factory that takes an
 * assembly.
 */
using Gardalor;

public interface IComponentRegistry
{
    void RegisterComponent<TModule>() where TModule : RegistrationModule;

    void RegisterComponentWithFactory<TModule>(IGardalorAssembly assembly) where TModule : RegistrationModule;
}
