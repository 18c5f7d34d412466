/*
 * Disposable registry for module and extension types, given as generic arguments, and for handler
 * instances.
 */
using System;

public interface IComponentRegistry2 : IDisposable
{
    void RegisterModule<TModule>() where TModule : _KLuW6uOZAhKuC2Fd6QnqfeojL3j;
    void RegisterExtension<TExtension>() where TExtension : _6ShJG4uzwk48b8HPxbf4Uq8AgrJ;
    void RegisterHandler(_aSVbDeoBowu4SDVaseja7MCp19lA handler);
}
