/*
 * Holds REST resource resolvers in an existing Autofac container. Each RegisterResource call adds
 * a registration by updating the live container, and GetRestResolvers returns every
 * IRestResourcesResolver registered so far, or an empty list if none is registered.
 */
using System.Collections.Generic;
using Autofac;

namespace Gardalor.Rest.AutofacAdapter
{
    /// <summary> Хост контроллеров из autofac контейнера. </summary>
    internal class RestResolverRegistry : IService, IRestResolverService, IRestHost
    {
        private readonly IContainer _container;

        public RestResolverRegistry(IContainer container)
        {
            _container = container;
        }

        public IEnumerable<IRestResourcesResolver> GetRestResolvers()
        {
            // The scope is disposed on return; type registrations below are SingleInstance, so the
            // returned objects belong to the root container and not to this scope.
            using (var scope = _container.BeginLifetimeScope())
            {
                // The IsRegistered check avoids resolving when nothing is registered and falls
                // back to an empty list.
                return scope.IsRegistered<IEnumerable<IRestResourcesResolver>>() 
                    ? scope.Resolve<IEnumerable<IRestResourcesResolver>>() 
                    : new List<IRestResourcesResolver>();
            }
        }

        public void RegisterResource<T>()
            where T : IRestResourcesResolver
        {
            var containerBuilder = new ContainerBuilder();
            // SingleInstance makes every later GetRestResolvers call return the same T instance.
            containerBuilder.RegisterType<T>().As<IRestResourcesResolver>().SingleInstance();
            // A throwaway builder is used because Update adds its registrations to a container
            // that is already built.
            containerBuilder.Update(_container);
        }

        public void RegisterResource<T>(T instance)
            where T : IRestResourcesResolver
        {
            var containerBuilder = new ContainerBuilder();
            // The cast registers the instance only as IRestResourcesResolver and not as T.
            containerBuilder.RegisterInstance((IRestResourcesResolver)instance);
            containerBuilder.Update(_container);
        }
    }
}
