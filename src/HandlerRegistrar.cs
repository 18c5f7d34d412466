/*
 * Registers handler types found by reflection into an Autofac ContainerBuilder, so they can later
 * be resolved by request type, by name or by command key. Dispatch scans an assembly for concrete
 * request processors and web socket command processors. It sends each one through a validation
 * path chosen by its attribute, then raises ExecuteExternals so subscribers can add their own
 * registrations for the same assembly. Request handlers are registered twice: once as their own
 * type, and once through a delegate that resolves that self registration under a request type or a
 * name.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Gardalor;
using Gardalor.Core;
using Gardalor.ClientServer;

internal class HandlerRegistrar : IDisposable, IMessageBus
{
    private ContainerBuilder _containerBuilder;
    private readonly IMcLogger _logger;

    /// <summary>
    /// Raised by Dispatch with the scanned assembly's loaded Assembly, after its request and web
    /// socket handlers have been registered.
    /// </summary>
    public event Action<Assembly> ExecuteExternals;

    public ContainerBuilder ContainerBuilder
    {
        get { return _containerBuilder; }
        // Registrations made after a change go to the new builder; earlier ones stay in the old
        // one.
        set { _containerBuilder = value; }
    }

    public HandlerRegistrar(ContainerBuilder containerBuilder, IMcLogger logger)
    {
        if (containerBuilder == null) throw new ArgumentNullException("containerBuilder");
        if (logger == null) throw new ArgumentNullException("logger");

        _logger = logger;
        ContainerBuilder = containerBuilder;
    }

    public void Dispose()
    {
        // Drops every subscriber so the registrar no longer holds their delegates; a later
        // Dispatch then raises nothing.
        ExecuteExternals = null;
    }

    /// <inheritdoc />
    public void RegisterRequestHandler<T>()
        where T : IRequestProcessor2
    {
        // Explicit registration passes throwOnError true, so an abstract type or a missing
        // attribute throws instead of being skipped.
        RegisterRequestHandler(typeof(T), true);
    }

    /// <inheritdoc />
    public void Dispatch(IGardalorAssembly gardalorAssembly)
    {
        if (gardalorAssembly == null)
            throw new ArgumentNullException("gardalorAssembly");

        _logger.LogDebug("Start registration of event handlers from assembly " + gardalorAssembly.Name);

        // Abstract types and interfaces are filtered here, and throwOnError false skips types
        // without the registration attribute; exceptions raised further down, such as a null name
        // or a missing ISpecializingRequestProcessor interface, still propagate out of Dispatch.
        foreach (var requestHandlerType in gardalorAssembly.GetTypesMatching<IRequestProcessor2>()
            .Where(type => !type.IsAbstract && !type.IsInterface))
        {
            RegisterRequestHandler(requestHandlerType, false);
        }

        // RegisterWebSocketHandler logs a missing CommandAttribute instead of throwing, so one bad
        // type does not stop this loop.
        foreach (var webSocketHandlerType in gardalorAssembly.GetTypesMatching<ICommandProcessor>()
            .Where(type => !type.IsAbstract && !type.IsInterface))
        {
            RegisterWebSocketHandler(webSocketHandlerType);
        }

        ExecuteExternals?.Invoke(gardalorAssembly.LoadedAssembly);

        _logger.LogDebug("End of registration of event handlers from assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// A new instance is created on each resolve.
    /// </summary>
    public void RegisterCommandHandler<T>(string command)
         where T : ICommandHandler
    {
        var httpCommandHandlerType = typeof(T);

        // Whitespace-only names are rejected as well as null and empty ones, since the command
        // string becomes the registration name.
        if (string.IsNullOrWhiteSpace(command))
            throw new ServicesRegistrationException("Attempt to register the handler '" + httpCommandHandlerType.FullName
                + " For a command with an empty name or null. '");

        if (httpCommandHandlerType.IsAbstract || httpCommandHandlerType.IsInterface)
            throw new ServicesRegistrationException("Attempt to register a command handler '" + httpCommandHandlerType.FullName
                + " which is an abstract class or interface. '");


        _logger.LogDebug("The HTTP command is registered."
            + command + "': " + httpCommandHandlerType.FullName
            + ".Assembly " + Assembly.GetAssembly(httpCommandHandlerType).FullName + ".");

        // The command string is the name key, so lookups must use exactly the same string.
        _containerBuilder.RegisterType(httpCommandHandlerType).Named<ICommandHandler>(command)
            .InstancePerDependency();
    }

    private void RegisterRequestHandler(Type handlerType, bool throwOnError = true)
    {
        if (handlerType.IsAbstract || handlerType.IsInterface)
        {
            // Only the abstract check and the attribute check are governed by the flag.
            if (!throwOnError) return;

            throw new ServicesRegistrationException("Attempt to register request handler '"
                + handlerType.FullName
                + " which is an abstract class or interface. '");
        }

        var attr = TypeAttributeExtensions.GetAttribute(handlerType);

        if (attr == null)
        {
            if (!throwOnError) return;

            throw new ServicesRegistrationException("For the registered request handler '" + handlerType.FullName + "'" +
                                                    string.Format(" No attribute specified '{0}'Or similar to http.",
                                                        typeof(RequestProcessorRegInfoAttribute)));
        }

        // IsSupported picks the route: true registers the handler under the name in the
        // attribute's StatusText, false registers it once for each request type it processes.
        if (attr.IsSupported)
        {
            RegisterSpecializedRequestProcessor(handlerType, attr);
        }
        else
        {
            ProcessNonSpecializingRequestHandler(handlerType);
        }
    }

    private void ProcessNonSpecializingRequestHandler(Type handlerType)
    {
        // Collects every closed ISpecializingRequestProcessor<TRequest> the type implements,
        // including inherited ones. For example, a handler implementing it for A and for B yields
        // two entries, and the loop registers it for A and for B.
        var requestProcessorInterfaces = handlerType.GetInterfaces()
            .Where(type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISpecializingRequestProcessor<>))
            .ToList();

        // This throw ignores throwOnError, so it also escapes Dispatch.
        if (!requestProcessorInterfaces.Any())
        {
            throw new ServicesRegistrationException("Registered Request Processer '" + handlerType.FullName + "'" +
                                                    string.Format(" does not implement the interface '{0}'",
                                                        typeof(ISpecializingRequestProcessor<>)));
        }

        foreach (var requestType in requestProcessorInterfaces.Select(requestProcessorInterface => requestProcessorInterface.GetGenericArguments()[0]))
        {
            // A failure for one request type is logged and the loop continues, so the handler
            // stays registered for the other request types.
            try
            {
                RegisterRequestHandler(requestType, handlerType);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "During the registration of request handler '" + handlerType.FullName + "' For query type '" +
                                       requestType.FullName + "', An error has occurred: ");
            }
        }
    }
    private void RegisterSpecializedRequestProcessor(Type type, IChannelStatus attr)
    {
        var name = attr.StatusText;
        // Only null is rejected; an empty StatusText passes and becomes the registration name.
        if (name == null)
        {
            throw new ServicesRegistrationException("For query handler '" + type.FullName + "'Not specified the name of the recovery being processed.Specify it in the attribute.");
        }

        RegisterSpecializedRequestProcessor(type, name);
    }

    private void RegisterRequestHandler(Type requestType, Type requestHandlerType)
    {
        var captureHandlerType = requestHandlerType;
        // The request type must implement IServerRequestInfo; this exception is caught and logged
        // by ProcessNonSpecializingRequestHandler.
        if (!typeof(IServerRequestInfo).IsAssignableFrom(requestType))
        {
            throw new ServicesRegistrationException("For the registered request handler '" +
                                                    captureHandlerType.FullName +
                                                    "'Request type specified &'" +
                                                    requestType.FullName + "', which is not 'IServerRequest'");
        }

        if (captureHandlerType.IsAbstract || captureHandlerType.IsInterface)
        {
            throw new ServicesRegistrationException("Request handler " + captureHandlerType.FullName +
                                                    " Can't be an interface or abstract class.");
        }

        _logger.LogDebug("Request handler is registered " + requestType.FullName + ": " + captureHandlerType.FullName +
               ".Assembly " + Assembly.GetAssembly(captureHandlerType).FullName + ".");

        // The handler is registered as itself with a new instance per resolve, and the delegate
        // below resolves that registration. Resolving requestType therefore also yields a fresh
        // handler whose constructor dependencies come from the container.
        _containerBuilder.RegisterType(captureHandlerType).AsSelf().InstancePerDependency();

        _containerBuilder.Register(c => c.Resolve(captureHandlerType)).As(requestType);
    }

    private void RegisterSpecializedRequestProcessor(Type type, string name)
    {
        var captureHandlerType = type;

        if (captureHandlerType.IsAbstract || captureHandlerType.IsInterface)
        {
            throw new ServicesRegistrationException("Request handler " + captureHandlerType.FullName +
                                                    " Can't be an interface or abstract class.");
        }

        _logger.LogDebug("The HTTP Request handler is registered '" + name + "': " + captureHandlerType.FullName +
               ".Assembly " + Assembly.GetAssembly(captureHandlerType).FullName + ".");

        _containerBuilder.RegisterType(captureHandlerType).AsSelf().InstancePerDependency();

        // Same two-step pattern as for request types, but the delegate is exposed as ServerInfo2
        // under the attribute's name, so lookup is by name rather than by request type.
        _containerBuilder.Register(c => c.Resolve(captureHandlerType)).Named<ServerInfo2>(name);
    }

    private void RegisterWebSocketHandler(Type handlerType)
    {
        // This check sits outside the try, so it throws to the caller; Dispatch never reaches it
        // because it filters such types first.
        if (handlerType.IsAbstract || handlerType.IsInterface)
        {
            throw new ServicesRegistrationException("Attempt to register a team's web socket handler '"
                + handlerType.FullName
                + ", which is an abstract class or interface. '");
        }

        try
        {
            // Takes the first CommandAttribute on the type; its Command value becomes the
            // registration key.
            var attribute = handlerType
                .GetCustomAttributes<Attribute>()
                .FirstOrDefault(attr => attr is CommandAttribute) as CommandAttribute;

            if (attribute == null)
            {
                // Thrown inside the try, so it ends in the catch below: the type is logged and
                // left unregistered.
                throw new ServicesRegistrationException("For the registered handler of the team's web socket '"
                    + handlerType.FullName + "'"
                    + string.Format(" No attribute specified '{0}'",
                        typeof(CommandAttribute)));
            }

            // Keyed under the attribute's Command value, with a new processor on each resolve.
            _containerBuilder.RegisterType(handlerType).Keyed<ICommandProcessor>(attribute.Command)
                .InstancePerDependency();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex, "Error when registering a web socket handler. '" + handlerType.FullName + "'");
        }
    }
}
