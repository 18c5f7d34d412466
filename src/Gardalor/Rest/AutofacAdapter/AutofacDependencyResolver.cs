/*
 * Adapts an Autofac lifetime scope to the REST layer's resolver interfaces. Single and collection
 * resolution are delegated to an AutofacScopeResolver built over the same scope. The type lookup
 * and the creation of per-request child scopes go to the Autofac scope directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using Autofac.Core.Lifetime;

namespace Gardalor.Rest.AutofacAdapter
{
    /// <summary> Host контроллеров autofac. </summary>
    internal class AutofacDependencyResolver : IService, IDisposable, IServiceResolverScope, IServiceResolver
    {
        private bool _disposed;
        private readonly ILifetimeScope _lifetimeScope;
        private readonly IServiceResolver _resolver;

        /// <summary> Конструктор </summary>
        /// <exception cref="ArgumentNullException">container null</exception>
        public AutofacDependencyResolver(ILifetimeScope container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            this._lifetimeScope = container;
            this._resolver = new AutofacScopeResolver(container);
        }

        public object ResolveService(Type serviceType)
        {
            return this._resolver.ResolveService(serviceType);
        }

        public IEnumerable<object> ResolveAllServices(Type serviceType)
        {
            return this._resolver.ResolveAllServices(serviceType);
        }

        /// <summary>
        /// Only reflection-activated registrations yield a type, so instance and lambda
        /// registrations are skipped; LimitType is the concrete class. The query is lazy and runs
        /// when the result is enumerated.
        /// </summary>
        public IEnumerable<Type> GetDerivedTypes(Type serviceType)
        {
            return this._lifetimeScope.ComponentRegistry.RegistrationsFor(new TypedService(serviceType))
                .Select(x => x.Activator).OfType<ReflectionActivator>().Select(x => x.LimitType);
        }

        public IServiceResolver CreateScope()
        {
            // The request tag lets components registered per request resolve inside this child
            // scope; the returned resolver is a separate object from this one.
            return new AutofacScopeResolver(this._lifetimeScope.BeginLifetimeScope(MatchingScopeLifetimeTags.RequestLifetimeScopeTag));
        }

        /// <summary> Освобождение ресурсов </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls no-ops, so the wrapped resolver is disposed at
            // most once.
            if (this._disposed)
            {
                return;
            }

            this._resolver.Dispose();
            this._disposed = true;
        }
    }
}
