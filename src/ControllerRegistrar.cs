/*
 * Registers controller types with an Autofac ContainerBuilder. The generic methods each register
 * one Web API or WebSocket controller type. RegisterInstance scans an assembly for both kinds,
 * registers each concrete type, and then raises ControllersRegistered with the loaded assembly.
 * Every controller is registered as itself and as its controller interface, with a new instance
 * per dependency, and WebSocket controllers must also carry a LabelAttribute. Single-type calls
 * throw ServicesRegistrationException on a bad type, while assembly scans log each failure and go
 * on with the next type.
 */
using System;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Core;
using Autofac;

/// <summary>
/// Registers controllers in the container
/// </summary>
class ControllerRegistrar : IDisposable, IDependencyContainer
{
    /// <summary>
    /// This builder receives every registration, and they take effect only once the caller builds
    /// or updates a container from it.
    /// </summary>
    private readonly ContainerBuilder _currentContainerBuilder;
    private readonly IMcLogger _logger;

    /// <summary>
    /// Initializes <see cref="ControllerRegistrar"/>.
    /// </summary>
    /// <param name="currentContainerBuilder"> Container builder. </param>
    /// <param name="logger"> Logger. </param>
    public ControllerRegistrar(ContainerBuilder currentContainerBuilder, IMcLogger logger)
    {
        if (currentContainerBuilder == null)
            throw new ArgumentNullException("currentContainerBuilder");
        if (logger == null)
            throw new ArgumentNullException("logger");

        _currentContainerBuilder = currentContainerBuilder;
        _logger = logger;
    }

    /// <summary>
    /// Raised after the controllers of an assembly are registered.
    /// </summary>
    public event Action<Assembly> ControllersRegistered;

    /// <summary>
    /// Removes the event subscribers.
    /// </summary>
    public void Dispose()
    {
        // Clearing the event drops all handlers, so the registrar no longer holds references to
        // its subscribers.
        ControllersRegistered = null;
    }

    /// <summary>
    /// Registers a WebSocket controller.
    /// </summary>
    public void RegisterSingleton<T>() where T : IWebSocketController
    {
        // Registration uses InstancePerDependency, as for every controller here, and an invalid
        // type throws instead of being logged.
        RegisterWebSocketApiController(typeof(T));
    }

    /// <summary>
    /// Registers a Web API controller.
    /// </summary>
    public void RegisterTransient<T>() where T : IWebApiController
    {
        // Registration is per dependency, and an abstract or interface type throws
        // ServicesRegistrationException.
        RegisterWebApiController(typeof(T));
    }

    /// <summary>
    /// Registers the controllers of an assembly.
    /// </summary>
    public void RegisterInstance(IGardalorAssembly gardalorAssembly)
    {
        if (gardalorAssembly == null)
            throw new ArgumentNullException("gardalorAssembly");

        _logger.LogDebug("Start registration of httpapi controllers from the assembly " + gardalorAssembly.Name);
        // Web API controllers are registered before WebSocket ones. Each pass logs and skips its
        // own failing types, so the event below still fires after partial failures.
        RegisterApiControllersFromAssembly(gardalorAssembly);
        RegisterWebSocketApiControllersFromAssembly(gardalorAssembly);

        // The null check avoids invoking an event with no subscribers. Handlers receive the
        // assembly only after both passes have added their registrations to the builder.
        if (ControllersRegistered != null)
            ControllersRegistered(gardalorAssembly.LoadedAssembly);

        _logger.LogDebug("End of the registration of httpapi controllers from the assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// Registers the WebSocket controllers of an assembly.
    /// </summary>
    private void RegisterWebSocketApiControllersFromAssembly(IGardalorAssembly gardalorAssembly)
    {
        _logger.LogDebug("Start registration WebSocket controllers from assembly " + gardalorAssembly.Name);

        var apiControllerTypesList = gardalorAssembly.GetTypesMatching<IWebSocketController>();
        foreach (var implementedType in apiControllerTypesList)
        {
            // Skipping abstract types and interfaces here avoids the exception that the
            // single-type registration would throw for them.
            if (implementedType.IsAbstract || implementedType.IsInterface)
                continue;

            // A failing controller is logged and does not stop the rest of the assembly from
            // registering.
            try
            {
                RegisterWebSocketApiController(implementedType);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, "During the registration of WebSocket Controller '" + implementedType + "' From the assembly '" + gardalorAssembly.Name + "', An error has occurred: ");
            }
        }

        _logger.LogDebug("End of the registration of WebSocket controllers from the assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// Registers the Web API controllers of an assembly.
    /// </summary>
   private void RegisterApiControllersFromAssembly(IGardalorAssembly gardalorAssembly)
    {
        _logger.LogDebug("Start registration of WebAPI controllers from the assembly " + gardalorAssembly.Name);

        var apiControllerTypesList = gardalorAssembly.GetTypesMatching<IWebApiController>();
        foreach (var implementedType in apiControllerTypesList)
        {
            if (implementedType.IsAbstract || implementedType.IsInterface)
                continue;

            try
            {
                RegisterWebApiController(implementedType);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, "During the registration of the HTTP API of the Controller '" + implementedType + "' From the assembly '" + gardalorAssembly.Name + "', An error has occurred: ");                   
            }
        }

        _logger.LogDebug("End of the registration of WebAPI controllers from the assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// Registers a WebSocket controller type.
    /// </summary>
    private void RegisterWebSocketApiController(Type type)
    {
        if (type.IsAbstract || type.IsInterface)
            throw new ServicesRegistrationException("Attempt to register WebSocket Controller '" + type + "' which is an abstract class or interface. '");

        // Only the first LabelAttribute found among the type's attributes is taken, and without
        // one the type is rejected.
        var attribute = type.GetCustomAttributes<Attribute>().FirstOrDefault(item => item is LabelAttribute) as LabelAttribute;
        if (attribute == null)
            throw new ServicesRegistrationException("Attempt to register WebSocket Controller '" + type + "' non-implementing attributeWebSocketRouteAttribute'");

        // AsSelf together with As<IWebSocketController> lets the controller resolve both by its
        // concrete type and among all WebSocket controllers, with a fresh instance for each
        // resolution.
        _currentContainerBuilder.RegisterType(type).AsSelf().InstancePerDependency().As<IWebSocketController>();
    }

    /// <summary>
    /// Registers a Web API controller type.
    /// </summary>
    private void RegisterWebApiController(Type type)
    {
        if (type.IsAbstract || type.IsInterface)
            throw new ServicesRegistrationException("Attempt to register a WIBAPI controller '" + type + "' which is an abstract class or interface. '");

        // This follows the same pattern as WebSocket controllers, but with no attribute
        // requirement.
        _currentContainerBuilder.RegisterType(type).AsSelf().InstancePerDependency().As<IWebApiController>();
    }
}
