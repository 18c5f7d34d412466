/*
 * Instantiates plugin module types and has each one register into several registries in a fixed
 * order. RegisterPlugin scans a plugin assembly for concrete module types, passes each to
 * RegisterModule, then raises AssemblyRegistered with the loaded assembly. Two stacks hold the
 * assemblies and module types whose registration is in progress. A module that re-enters this
 * loader during its phases, since the loader passes itself as registrar, therefore fails as a
 * cycle when it asks again for something already in progress. Within one module, a failure in one
 * phase is logged and the later phases still run.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Core;

class ModuleLoader : IDisposable, IPluginRegistrar
{
    private readonly IServiceRegistry _serviceRegistrator;
    private readonly IComponentRegistry _requestProcessorRegistrator;
    private readonly IChangeSubscriptionHub _requestControllerRegistrator;
    private readonly IRestResourcesResolversRegistrator _restResourcesResolversRegistrator;

    private readonly IMcLogger _logger;
    private readonly EventContext _environmentContext;

    /// <summary>
    /// Each entry is pushed before its registration starts and popped when it ends. Contains scans
    /// them linearly.
    /// </summary>
    private readonly Stack<PluginAssembly> _loadingAssemblyStack;
    private readonly Stack<Type> _loadingModulesStack;

    /// <summary>
    /// Событие загрузки сборки.
    /// </summary>
    public event Action<Assembly> AssemblyRegistered;

    public ModuleLoader(IServiceRegistry serviceRegistrator,
        IComponentRegistry requestProcessorRegistrator,
        IChangeSubscriptionHub requestControllerRegistrator,
        IMcLogger logger,
        EventContext environmentContext,
        IRestResourcesResolversRegistrator restResourcesResolversRegistrator)
    {
        if (serviceRegistrator == null)
        {
            throw new ArgumentNullException("serviceRegistrator");
        }
        if (requestProcessorRegistrator == null)
        {
            throw new ArgumentNullException("requestProcessorRegistrator");
        }
        if (requestControllerRegistrator == null)
        {
            throw new ArgumentNullException("requestControllerRegistrator");
        }
        if (restResourcesResolversRegistrator == null)
        {
            throw new ArgumentNullException("restResourcesResolversRegistrator");
        }
        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }
        if (environmentContext == null)
        {
            throw new ArgumentNullException("environmentContext");
        }

        _serviceRegistrator = serviceRegistrator;
        _requestProcessorRegistrator = requestProcessorRegistrator;
        _requestControllerRegistrator = requestControllerRegistrator;
        _restResourcesResolversRegistrator = restResourcesResolversRegistrator;
        _logger = logger;
        _environmentContext = environmentContext;
        _loadingAssemblyStack = new Stack<PluginAssembly>();
        _loadingModulesStack = new Stack<Type>();

        // Default implementation; any module may replace it with its own registration.
        _serviceRegistrator.RegisterService<IRequestFactory, AutoUpdateVersionChecker>();
    }

    public void Dispose()
    {
        // Dropping all subscribers means no handler is called after disposal, and the loader no
        // longer keeps subscribers reachable.
        AssemblyRegistered = null;
    }

    /// <summary>
    /// Registers exactly TModule, with no assembly scan or assembly cycle check. RegisterModule
    /// still rejects abstract types and module cycles.
    /// </summary>
    public void RegisterPlugin<TModule>() where TModule : MessageHandlerBase
    {
        RegisterModule(typeof(TModule));
    }

    /// <summary>
    /// Регистрация сборки.
    /// </summary>
    public void RegisterPlugin<TModule>(PluginAssembly gardalorAssembly) where TModule : MessageHandlerBase
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException("gardalorAssembly");
        }
        // An assembly already on the stack means a module registered during this assembly's scan
        // asked to register the same assembly again. Because the exception is thrown to the
        // caller, a module's Initialize catch logs it if the request came from there.
        if (_loadingAssemblyStack.Contains(gardalorAssembly))
        {
            throw new ServicesRegistrationException(string.Format("Произошло зацикливание при регистрации сборки {0}.", gardalorAssembly.Name));
        }
        _logger.LogDebug(string.Format("Начало регистрации модулей {0} из сборки {1}", typeof(TModule).Name, gardalorAssembly.Name));
        _loadingAssemblyStack.Push(gardalorAssembly);
        // Where is deferred, so FindTypes results are filtered while the loop runs, and abstract
        // types and interfaces never reach RegisterModule.
        var modules = gardalorAssembly.FindTypes<TModule>().
            Where(type => !type.IsAbstract && !type.IsInterface);

        foreach (var module in modules)
        {
            try
            {
                RegisterModule(module);
            }
            catch (ServicesRegistrationException ex)
            {
                _logger.LogException(ex, string.Format("Ошибка во время регистрации модуля '{0}' из сборки '{1}'.", module.Name, gardalorAssembly.Name));
            }
        }
        _loadingAssemblyStack.Pop();

        // The handler is copied to a local first, so an unsubscribe between the null check and the
        // call cannot cause a null invocation.
        var assemblyLoaded = AssemblyRegistered;
        if (assemblyLoaded != null)
        {
            assemblyLoaded(gardalorAssembly.LoadedAssembly);
        }
        _logger.LogDebug(string.Format("Конец регистрации сборки {0}", gardalorAssembly.Name));
    }

    /// <summary>
    /// Регистрация модуля.
    /// </summary>
    /// <param name="moduleType">Тип модуля.</param>
    /// <exception cref="ServicesRegistrationException">Во время выполнения возникла ошибка рекурсии, или тип не является объектом.</exception>
    public void RegisterModule(Type moduleType)
    {
        // For example, if A's Initialize registers B and B's Initialize registers A, A is found
        // here and this throws. B's Initialize catch logs it, and B goes on with its remaining
        // phases.
        if (_loadingModulesStack.Contains(moduleType))
        {
            throw new ServicesRegistrationException(string.Format("Произошло зацикливание при регистрации модуля {0}.", moduleType.FullName));
        }
        if (moduleType.IsAbstract || moduleType.IsInterface)
        {
            throw new ServicesRegistrationException(string.Format("Модуль {0} является абстракным и не может быть зарегистрирован.", moduleType.FullName));
        }

        _logger.LogDebug(string.Format("Начало регистрации модуля {0}", moduleType.FullName));
        // Pumps the Windows Forms message queue so a UI thread keeps processing messages during
        // long registration. Other queued handlers may run at this point.
        System.Windows.Forms.Application.DoEvents();

        _loadingModulesStack.Push(moduleType);

        MessageHandlerBase gardalorModule;
        try
        {
            // Needs a public parameterless constructor; any failure is wrapped, and the type is
            // taken off the stack first.
            gardalorModule = (MessageHandlerBase)Activator.CreateInstance(moduleType);
        }
        catch (Exception ex)
        {
            // No phase has run yet, so the type is popped here before the wrapped exception
            // leaves.
            _loadingModulesStack.Pop();
            throw new ServicesRegistrationException(string.Format("Произошла ошибка во время создания экземпляра Модуля типа '{0}'.", moduleType.FullName)
                + " Возможно тип имеет конструктор не по умолчанию: ", ex);
        }

        try
        {
            // The loader passes itself as registrar, so any registrations Initialize makes happen
            // while moduleType is still on the stack.
            gardalorModule.Initialize(this, _environmentContext);
        }
        catch (Exception ex)
        {
            var error = string.Empty;
            // The inner exception is checked, as a ReflectionTypeLoadException arrives wrapped.
            // Its loader exceptions are joined after ": ", each followed by a newline. For
            // example, two loader exceptions e1 and e2 give ": e1" newline "e2" newline.
            var reflectionTypeLoadException = ex.InnerException as ReflectionTypeLoadException;
            if (reflectionTypeLoadException != null)
            {
                error = reflectionTypeLoadException.LoaderExceptions.Aggregate(": ", (current, excep) => current + (excep + Environment.NewLine));
            }
            else if (ex is MissingMethodException)
            {
                error = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            // The error is logged, not rethrown, so Register and the later phases still run for
            // this module.
            ErrorLogger.LogException(ex, string.Format("Fail registrate submodules in module: {0}{1}.", moduleType.FullName, error));
        }

        // The phases run in this order: Initialize, services, VisitClose with the request
        // processor registry, request controllers, then REST resolvers. Each phase has its own
        // try, so one failure does not skip the rest.
        try
        {
            gardalorModule.Register(_serviceRegistrator, _environmentContext);
        }
        catch (Exception ex)
        {
            var error = string.Empty;
            if (ex is MissingMethodException)
            {
                error = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            ErrorLogger.LogException(ex, string.Format("Ошибка во время регистрации сервисов в модуле {0}{1}.", moduleType.FullName, error));
        }

        try
        {
            gardalorModule.VisitClose(_requestProcessorRegistrator, _environmentContext);
        }
        catch (Exception ex)
        {
            var error = string.Empty;
            if (ex is MissingMethodException)
            {
                error = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            ErrorLogger.LogException(ex, string.Format("Ошибка во время регистрации обработчиков событий в модуле {0}{1}.", moduleType.FullName, error));
        }

        try
        {
            gardalorModule.RegisterRequestControllers(_requestControllerRegistrator, _environmentContext);
        }
        catch (Exception ex)
        {
            var error = string.Empty;
            if (ex is MissingMethodException)
            {
                error = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            ErrorLogger.LogException(ex, string.Format("Ошибка во время регистрации контроллеров в модуле {0}{1}.", moduleType.FullName, error));
        }

        try
        {
            gardalorModule.RegisterRestResourcesResolvers(_restResourcesResolversRegistrator, _environmentContext);
        }
        catch (Exception ex)
        {
            var error = string.Empty;
            if (ex is MissingMethodException)
            {
                error = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            ErrorLogger.LogException(ex, string.Format("The error occurred while registering REST resource resolveers in module \"{0}\". Details: {1}.", moduleType.FullName, error));
        }

        // The type is popped only after all five phases, so nested registrations from any phase
        // still see this module as in progress.
        _loadingModulesStack.Pop();

        _logger.LogDebug(string.Format("Конец регистрации модуля {0}", moduleType.FullName));
    }
}
