/*
 * Registers request handlers, HTTP command handlers and web-socket command processors into an
 * Autofac ContainerBuilder, logging each registration. AddDescriptor is the main path: it scans a
 * plugin assembly for concrete IRequestHandler and ICommandProcessor types. Each request handler
 * goes through RegisterService, which picks plain or name-based registration from the type's
 * status info. Each processor gets a keyed registration, and then AssemblyProcessed is raised.
 * RegisterHandler and RegisterCommandHandler register single types and throw on invalid input,
 * while the assembly scan silently skips handlers without the registration attribute. Every call
 * only adds registrations, so all of them must run before the builder is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gardalor;
using Autofac;
using Autofac.Core;
using Gardalor.ClientServer;
using Gardalor.Core;

internal class HandlerRegistrar : IDisposable, IComponentRegistry
{
    /// <summary>
    /// The builder that every registration goes to; the setter lets it be replaced, and later calls
    /// then register into the new builder.
    /// </summary>
    private ContainerBuilder _containerBuilder;

    private readonly IMcLogger _logger;

    public ContainerBuilder ContainerBuilder
    {
        get { return _containerBuilder; }
        set { _containerBuilder = value; }
    }

    /// <summary>
    /// Raised once per AddDescriptor call, with the plugin's loaded assembly, after its handlers
    /// and processors have been registered.
    /// </summary>
    public event Action<Assembly> AssemblyProcessed;

    public HandlerRegistrar(ContainerBuilder containerBuilder, IMcLogger logger)
    {
        if (containerBuilder == null)
        {
            throw new ArgumentNullException("containerBuilder");
        }

        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        this._logger = logger;
        this._containerBuilder = containerBuilder;             
    }

    /// <summary>
    /// Only detaches event subscribers; the builder and logger are left untouched.
    /// </summary>
    public void Dispose()
    {
        this.AssemblyProcessed = null;
    }

    public void RegisterHandler<T>() where T : IRequestHandler
    {
        // isRequired is true here, so an abstract type or one missing the registration attribute
        // throws instead of being skipped.
        RegisterService(typeof (T), true);
    }

    public void AddDescriptor(PluginAssembly gardalorAssembly)
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException("gardalorAssembly");
        }

        _logger.LogDebug(String.Format("Начало регистрации обработчиков событий из сборки {0}",
            gardalorAssembly.Name));

        //Получение классов реализующих обработчики запросов с регистрация каждого зарегистрированного класса.
        IEnumerable<Type> serverRequestProcessors =
            gardalorAssembly.FindTypes<IRequestHandler>()
                .Where(type => type.IsAbstract == false && type.IsInterface == false);
        // isRequired is false, so types without the registration attribute are skipped; an
        // exception from RegisterRequestProcessor, such as a missing
        // ISpecializingRequestProcessor<> interface, still propagates and stops the scan of this
        // assembly.
        foreach (Type serverRequestProcessor in serverRequestProcessors)
        {
            RegisterService(serverRequestProcessor, false);
        }

        IEnumerable<Type> webSocketRequestProcessorTypes =
            gardalorAssembly.FindTypes<ICommandProcessor>()
                .Where(type => type.IsAbstract == false && type.IsInterface == false);
        // Attribute and Autofac failures for each processor are logged inside
        // RegisterWebSocketRequestProcessor, so one bad processor does not stop the rest.
        foreach (Type webSocketRequestProcessorType in webSocketRequestProcessorTypes)
        {
            RegisterWebSocketRequestProcessor(webSocketRequestProcessorType);
        }

        // Reached only if no registration above threw, and fires only when at least one subscriber
        // is attached.
        if (AssemblyProcessed != null)
        {
            AssemblyProcessed(gardalorAssembly.LoadedAssembly);
        }

        _logger.LogDebug(String.Format("Конец регистрации обработчиков событий из сборки {0}", gardalorAssembly.Name));
    }

    /// <summary>
    /// The same commandName registered twice keeps both entries, and Autofac's default is that the
    /// last one wins on resolve.
    /// </summary>
    public void RegisterCommandHandler<T>(string commandName) where T : IActionCommand
    {
        Type requestProcessorType = typeof(T);

        // Whitespace-only names are rejected as well as null and empty ones.
        if (string.IsNullOrWhiteSpace(commandName))
        {
            throw new ServicesRegistrationException(
                String.Format("Попытка зарегистрировать обработчик '{0} для команды с пустым именем или null.'",
                    requestProcessorType.FullName));
        }

        if (requestProcessorType.IsAbstract || requestProcessorType.IsInterface)
        {
            throw new ServicesRegistrationException(
                String.Format("Попытка зарегистрировать обработчик команды '{0} который является абстрактным классом или интерфейсом.'", requestProcessorType.FullName));
        }

        _logger.LogDebug(String.Format("Регистрируется обработчик http команды '{0}':", commandName) + 
            String.Format(" {0}. Сборка {1}.", requestProcessorType.FullName, Assembly.GetAssembly(requestProcessorType).FullName));

        // Each ResolveNamed<IActionCommand>(commandName) call builds a new instance of the
        // handler.
        _containerBuilder.RegisterType(requestProcessorType).Named<IActionCommand>(commandName).InstancePerDependency();            
    }

    private void RegisterService(Type service, bool isRequired = true)
    {
        // With isRequired false, both this check and the attribute check below become silent skips
        // instead of exceptions.
        if (service.IsAbstract || service.IsInterface)
        {
            if (isRequired == false)
            {
                return;
            }
            
            throw new ServicesRegistrationException(
                String.Format("Попытка зарегистрировать обработчик запроса '{0} который является абстрактным классом или интерфейсом.'",
                    service.FullName));
        }

        IStatusInfo requestProcessorRegInfo =
            ProcessorAttributeExtensions.GetRequestProcessorRegAttribute(service);
        if (requestProcessorRegInfo == null)
        {
            if (isRequired == false)
            {
                return;
            }

            throw new ServicesRegistrationException(String.Format("Для регистрируемого обработчика запроса '{0}'",service.FullName) +
                String.Format(" не указан атрибут '{0}' или аналогичный для http.", typeof(RequestProcessorRegInfoAttribute)));
        }
        
        // Specializing handlers are registered under a name taken from the status info; all others
        // are registered by the request types they declare through generic interfaces.
        if (requestProcessorRegInfo.IsSpecializing)
        {
            RegisterSpecializingRequestProcessor(service, requestProcessorRegInfo);
            return;
        }

        RegisterRequestProcessor(service);
    }

    private void RegisterRequestProcessor(Type requestProcessorType)
    {
        // ToList makes the interface scan run once, because ifaces is enumerated by Any and again
        // by Select. For example, a handler implementing
        // ISpecializingRequestProcessor<LoginRequest> and
        // ISpecializingRequestProcessor<LogoutRequest> yields two request types and two
        // registrations.
        IEnumerable<Type> ifaces = requestProcessorType.GetInterfaces().Where(
            type => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ISpecializingRequestProcessor<>)).ToList();
        if (ifaces.Any() == false)
        {
            throw new ServicesRegistrationException(
                String.Format("Регистрируемый обработчик запроса '{0}'", requestProcessorType.FullName) +
                String.Format(" не реализует интерфейс '{0}'", typeof(ISpecializingRequestProcessor<>)));                
        }

        IEnumerable<Type> supportedRequestTypes = ifaces.Select(requestProcessorInterface => requestProcessorInterface.GetGenericArguments()[0]);

        // Errors are logged and swallowed per request type, so if one generic argument is not an
        // IRequest, the remaining ones still get registered.
        foreach (Type supportedRequestType in supportedRequestTypes)
        {
            try
            {
                RegisterRequestProcessor(supportedRequestType, requestProcessorType);
            }
            catch (Exception exception)
            {
                _logger.LogException(exception, 
                    String.Format("Во время регистрации обработчика запросов '{0}'", requestProcessorType.FullName) + 
                    String.Format(" для запросов типа '{0}', произошла ошибка: ", supportedRequestType.FullName));
            }
        }
    }
            
    private void RegisterSpecializingRequestProcessor(Type requestProcessorType, IStatusInfo requestProcessorRegInfo)
    {
        // Description is used as the request name; only null is rejected, so an empty string is
        // passed on.
        string requestName = requestProcessorRegInfo.Description;
        if (requestName == null)
        {
            throw new ServicesRegistrationException(String.Format("Для обработчика запроса '{0}' не задано имя обрабатываемого запроса. Укажи его в атрибуте.", requestProcessorType.FullName));                    
        }

        RegisterSpecializingRequestProcessor(requestProcessorType, requestName);                
    }

    private void RegisterRequestProcessor(Type requestType, Type requestProcessorType)
    {
        Type requestTypeParam = requestProcessorType;                

        // requestType is the generic argument of the handler's interface, and it must implement
        // IRequest to become the service the handler is registered as.
        if (typeof(IRequest).IsAssignableFrom(requestType) == false)
        {
            throw new ServicesRegistrationException(
                String.Format("Для регистрируемого обработчика запроса '{0}' указан запрос типа ", requestTypeParam.FullName) +
                String.Format("&'{0}', который не является '{1}'", requestType.FullName, "IServerRequest"));
        }

        if (requestTypeParam.IsAbstract || requestTypeParam.IsInterface)
        {
            throw new ServicesRegistrationException(
                                String.Format("Обработчик запроса {0} не может быть интерфейсом или абстрактным классом.", requestTypeParam.FullName));
        }

        _logger.LogDebug(
            String.Format("Регистрируется обработчик запроса {0}:", requestType.FullName) + 
            String.Format(" {0}. Сборка {1}.", requestTypeParam.FullName, Assembly.GetAssembly(requestTypeParam).FullName));

        // Two registrations are made: the concrete type as itself with a fresh instance per
        // resolve, and a delegate that resolves that concrete type whenever requestType is
        // requested, so both lookups share the concrete registration's lifetime.
        _containerBuilder.RegisterType(requestTypeParam).AsSelf().InstancePerDependency();
        _containerBuilder.Register(c => c.Resolve(requestTypeParam)).As(requestType);
    }

    private void RegisterSpecializingRequestProcessor(Type requestProcessorType, string requestName)
    {
        Type requestTypeParam = requestProcessorType;
        
        if (requestTypeParam.IsAbstract || requestTypeParam.IsInterface)
        {
            throw new ServicesRegistrationException(
                                String.Format("Обработчик запроса {0} не может быть интерфейсом или абстрактным классом.", requestTypeParam.FullName));
        }

        _logger.LogDebug(String.Format("Регистрируется обработчик http запроса '{0}':", requestName) +
                         String.Format(" {0}. Сборка {1}.", requestTypeParam.FullName, Assembly.GetAssembly(requestTypeParam).FullName));

        _containerBuilder.RegisterType(requestTypeParam).AsSelf().InstancePerDependency();
        // Uses the same two-step pattern, but exposes the handler as a named AuthenticatedRequest
        // that can be resolved with ResolveNamed<AuthenticatedRequest>(requestName).
        _containerBuilder.Register(c => c.Resolve(requestTypeParam)).Named<AuthenticatedRequest>(requestName);
    }

    private void RegisterWebSocketRequestProcessor(Type webSocketProcessorType)
    {
        // This check sits outside the try block, so it throws to the caller, whereas attribute and
        // registration problems below are only logged.
        if (webSocketProcessorType.IsAbstract || webSocketProcessorType.IsInterface)
        {
            throw new ServicesRegistrationException(
                "Попытка зарегистрировать обработчик веб-сокет команды " +
                String.Format("'{0}, ", webSocketProcessorType.FullName) + "который является абстрактным классом или интерфейсом.'");
        }

        try
        {
            // Only the first WebSocketCommandAttribute found is used, and its command name becomes
            // the registration key.
            WebSocketCommandAttribute processorAttribute = webSocketProcessorType.GetCustomAttributes().FirstOrDefault(attribute => attribute is WebSocketCommandAttribute) as WebSocketCommandAttribute;
            if (processorAttribute == null)
            {
                throw new ServicesRegistrationException(
                String.Format("Для регистрируемого обработчика веб-сокет команды '{0}'", webSocketProcessorType.FullName) +
                String.Format(" не указан атрибут '{0}'", typeof(WebSocketCommandAttribute)));
            }

            // The processor can be resolved with ResolveKeyed<ICommandProcessor>(name), and it
            // gets a new instance on every resolve.
            _containerBuilder.RegisterType(webSocketProcessorType).Keyed<ICommandProcessor>(processorAttribute.WebSocketCommandName).InstancePerDependency();
        }
        catch (Exception exception)
        {
            // A missing attribute or an Autofac error ends here, so the processor is simply absent
            // from the container.
            _logger.LogException(exception, "Ошибка при регистрации обработчика веб-сокет команды. " + String.Format("'{0}'", webSocketProcessorType.FullName));
        }
    }        
}
