/*
 * Service that resolves a ServiceDependency-derived instance into a SearchOutcome.
 */
using Gardalor;
using Gardalor.Logger;

#pragma warning disable 612

public interface IDependencyResolver : IService
{
    SearchOutcome ResolveDependency<TDependency>(TDependency instance) where TDependency : ServiceDependency;
}
