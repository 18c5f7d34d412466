/*
 * Registers controller types from plugin assemblies into an Autofac ContainerBuilder that the
 * caller supplies. ProcessChange takes a PluginAssembly and registers its concrete IEventPublisher
 * types as Web API controllers and its concrete IEventSubscriber types as WebSocket controllers.
 * It then raises AssemblyRegistered with the loaded assembly. Each controller is registered as its
 * own type and as its interface, with a new instance per resolve. Subscribe<T> and Unsubscribe<T>
 * send a single type through the same per-type methods, but errors there are thrown to the caller
 * rather than logged.
 */
using System;
using System.Linq;
using System.Reflection;
using Gardalor.Core;
using Gardalor.Rest;
using Autofac;

namespace Gardalor.Core.AutofacAdapter
{
    /// <summary> Регистратор контроллеров Api. </summary>
    internal class ControllerRegistrar : IDisposable, IChangeSubscriptionHub
    {
        /// <summary>
        /// Registrations are only added to this builder; nothing in this class builds it.
        /// </summary>
        private readonly ContainerBuilder _containerBuilder;
        private readonly IMcLogger _logger;

        /// <summary> Конструктор </summary>
        /// <exception cref="ArgumentNullException">currentContainerBuilder или logger null</exception>
        public ControllerRegistrar(ContainerBuilder currentContainerBuilder, IMcLogger logger)
        {
            if (currentContainerBuilder == null)
            {
                throw new ArgumentNullException(nameof(currentContainerBuilder));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }


            this._containerBuilder = currentContainerBuilder;
            this._logger = logger;
        }

        /// <summary> Событие, произошедшее при регистрации контроллеров. </summary>
        public event Action<Assembly> AssemblyRegistered;

        /// <summary> Освобождение ресурсов </summary>
        public void Dispose()
        {
            // Dropping every handler means a later ProcessChange raises no event.
            this.AssemblyRegistered = null;
        }

        /// <summary> Регистрация WebSocket контроллера. </summary>
        /// <typeparam name="T">Тип реализующий WebSocket контроллер</typeparam>
        /// <exception cref="ServicesRegistrationException">Контроллер - абстрактный класс или интерфейс, или не реализует атрибут WebSocketRouteAttribute</exception>
        public void Subscribe<T>() where T : IEventSubscriber
        {
            // T goes through the same checks as scanned types, so an abstract T or one without
            // WebSocketRouteAttribute throws ServicesRegistrationException here.
            this.RegisterWebSocketController(typeof(T));
        }

        /// <summary> Регистрация Web Api контроллера. </summary>
        /// <typeparam name="T">Тип реализующий Web Api контроллер</typeparam>
        /// <exception cref="ServicesRegistrationException">Контроллер - абстрактный класс или интерфейс</exception>
        public void Unsubscribe<T>() where T : IEventPublisher
        {
            // T is registered as a Web API controller under IEventPublisher.
            this.RegisterWebApiController(typeof(T));
        }

        /// <summary> Регистрация контроллеров из gardalor сборки </summary>
        public void ProcessChange(PluginAssembly gardalorAssembly)
        {
            if (gardalorAssembly == null)
            {
                throw new ArgumentNullException(nameof(gardalorAssembly));
            }

            this._logger.LogDebug($"Начало регистрации HttpApi контроллеров из сборки {gardalorAssembly.Name}");
            // Web API controllers are registered before WebSocket ones, and both before the event,
            // so handlers see the assembly's complete registrations.
            this.RegisterWebApiControllers(gardalorAssembly);
            this.RegisterWebSocketControllers(gardalorAssembly);
            // The null-conditional call makes the event optional; with no subscribers nothing is
            // raised.
            this.AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);
            this._logger.LogDebug($"Конец регистрации HttpApi контроллеров  из сборки {gardalorAssembly.Name}");
        }

        private void RegisterWebSocketControllers(PluginAssembly gardalorAssembly)
        {
            this._logger.LogDebug($"Начало регистрации  WebSocket контроллеров из сборки {gardalorAssembly.Name}");
            // Abstract types and interfaces are filtered out here, so the matching check in
            // RegisterWebSocketController only fires for types passed through Subscribe<T>; a type
            // missing the route attribute still throws.
            var types = gardalorAssembly.FindTypes<IEventSubscriber>().Where(type => !type.IsAbstract && !type.IsInterface).ToArray();
            foreach (var type in types)
            {
                try
                {
                    // Each type is tried on its own, so one failing controller is logged and
                    // skipped while the rest of the assembly still gets registered.
                    this.RegisterWebSocketController(type);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex, $"Во время регистрации WebSocket контроллера '{type}' " +
                                                               $"из сборки '{gardalorAssembly.Name}', произошла ошибка: ");
                }
            }

            this._logger.LogDebug($"Конец регистрации  WebSocket контроллеров из сборки {gardalorAssembly.Name}");
        }

        private void RegisterWebApiControllers(PluginAssembly gardalorAssembly)
        {
            this._logger.LogDebug($"Начало регистрации  WebApi контроллеров из сборки {gardalorAssembly.Name}");
            // Same scan as for WebSocket controllers but for IEventPublisher; here no attribute is
            // required.
            var types = gardalorAssembly.FindTypes<IEventPublisher>().Where(type => !type.IsAbstract && !type.IsInterface).ToArray();
            foreach (var type in types)
            {
                try
                {
                    // A failure is logged and the loop moves on to the next type.
                    this.RegisterWebApiController(type);
                }
                catch (Exception ex)
                {
                    this._logger.LogException(ex, $"Во вермя регистрации HttpApi контроллера '{type}' " +
                                                               $"из сборки '{gardalorAssembly.Name}', произошла ошибка: ");
                }
            }

            this._logger.LogDebug($"Конец регистрации  WebApi контроллеров из сборки {gardalorAssembly.Name}");
        }

        private void RegisterWebSocketController(Type implementedType)
        {
            // Autofac cannot construct abstract types or interfaces, so they are refused before
            // reaching the builder.
            if (implementedType.IsAbstract || implementedType.IsInterface)
            {
                throw new ServicesRegistrationException($"Попытка зарегистрировать WebSocket контроллер '{implementedType}'" + $" который является абстрактным классом или интерфейсом.'");
            }

            // The route attribute is what marks a type as a WebSocket controller; a type without
            // it falls through to the exception below instead of being registered.
            if (implementedType.GetCustomAttributes().FirstOrDefault(attribute => attribute is WebSocketRouteAttribute) is WebSocketRouteAttribute)
            {
                // InstancePerDependency gives a fresh controller on every resolve;
                // As<IEventSubscriber> lets all WebSocket controllers be resolved together as a
                // collection.
                this._containerBuilder.RegisterType(implementedType).AsSelf().InstancePerDependency().As<IEventSubscriber>();
                return;
            }

            throw new ServicesRegistrationException($"Попытка зарегистрировать WebSocket контроллер'{implementedType}'" + $" не реализующий атрибут '{nameof(WebSocketRouteAttribute)}'");
        }

        private void RegisterWebApiController(Type implementedType)
        {
            if (implementedType.IsAbstract || implementedType.IsInterface)
            {
                throw new ServicesRegistrationException($"Попытка зарегистрировать WibApi контроллер '{implementedType}'" + $" который является абстрактным классом или интерфейсом.'");
            }

            // Registered under IEventPublisher so every Web API controller can be resolved as a
            // collection, and AsSelf lets it be resolved by its concrete type.
            this._containerBuilder.RegisterType(implementedType).AsSelf().InstancePerDependency().As<IEventPublisher>();
        }
    }
}
