/*
 * Registers plugin modules by creating each module type and running its three phases in order:
 * child modules, service dependencies, then request delegates. AddService scans an assembly for
 * concrete implementations of the requested module type, registers each one, and raises
 * AssemblyRegistered afterwards. Modules receive this loader and can register further modules or
 * assemblies while their own registration runs. Two stacks hold what is currently in progress, and
 * an entry already on a stack means a cycle. Failures inside a module's phases are logged and do
 * not stop the later phases or sibling modules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Gardalor;
using Gardalor.Core;

internal class ModuleLoader : IDisposable, ILocalServiceRegistry
{
    private readonly ServicesRegistrator _serviceRegistrator;
    private readonly IServiceBinder _requestProcessorRegistrator;
    private readonly IMcLogger _logger;
    private readonly EnvironmentContext _environmentContext;

    /// <summary>
    /// Holds only the assemblies whose AddService call is still running, pushed on entry and popped
    /// after their modules finish.
    /// </summary>
    private readonly Stack<AssemblyReference> _registratedAssemblies;
    /// <summary>
    /// Holds the module types whose RegisterModule call is in progress. In a nested chain where A
    /// registers B and B registers A, A is found here and the call throws.
    /// </summary>
    private readonly Stack<Type> _registratedTypes;

    public event Action<Assembly> AssemblyRegistered;

    public ModuleLoader(
        ServicesRegistrator serviceRegistrator,
        IServiceBinder requestProcessorRegistrator,
        IMcLogger logger,
        EnvironmentContext environmentContext)
    {
        if (serviceRegistrator == null)
        {
            throw new ArgumentNullException("serviceRegistrator");
        }

        if (requestProcessorRegistrator == null)
        {
            throw new ArgumentNullException("requestProcessorRegistrator");
        }

        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        if (environmentContext == null)
        {
            throw new ArgumentNullException("environmentContext");
        }

        this._serviceRegistrator = serviceRegistrator;
        this._requestProcessorRegistrator = requestProcessorRegistrator;
        this._logger = logger;
        this._environmentContext = environmentContext;

        this._registratedAssemblies = new Stack<AssemblyReference>();
        this._registratedTypes = new Stack<Type>();

        // Default implementation; any module may replace it with its own registration.
        this._serviceRegistrator.RegisterService<IAuthTokenProvider, VersionCheckService>();
    }

    public void Dispose()
    {
        this.AssemblyRegistered = null;
    }

    /// <summary>
    /// Registers the single module type T directly through RegisterModule instead of scanning an
    /// assembly.
    /// </summary>
    public void RemoveService<T>()
        where T : IModule
    {
        this.RegisterModule(typeof(T));
    }

    public void AddService<T>(AssemblyReference gardalorAssembly)
        where T : IModule
    {
        if (gardalorAssembly == null)
        {
            throw new ArgumentNullException("gardalorAssembly");
        }

        // An AssemblyReference that a nested module registration enters again while it is still on
        // the stack is reported as a cycle.
        if (this._registratedAssemblies.Contains(gardalorAssembly))
        {
            throw new ServicesRegistrationException(string.Format("Произошло зацикливание при регистрации сборки {0}.", gardalorAssembly.Name));
        }

        this._logger.LogDebug(string.Format("Начало регистрации модулей {0} из сборки {1}", typeof(T).Name, gardalorAssembly.Name));
        this._registratedAssemblies.Push(gardalorAssembly);

        var gardalorModules = gardalorAssembly.GetImplementationTypes<T>()
            .Where(type => !type.IsAbstract && !type.IsInterface);

        // A ServicesRegistrationException from one module, such as a cycle or a failed
        // construction, is logged, and the loop moves on to the next module.
        foreach (var module in gardalorModules)
        {
            try
            {
                this.RegisterModule(module);
            }
            catch (ServicesRegistrationException excep)
            {
                this._logger.LogException(excep, string.Format("Ошибка во время регистрации модуля '{0}' из сборки '{1}'.", module.Name, gardalorAssembly.Name));
            }
        }

        this._registratedAssemblies.Pop();
        // Raised only after the assembly is popped, so a handler that starts another registration
        // of the same assembly is not taken for a cycle.
        this.AssemblyRegistered?.Invoke(gardalorAssembly.Assembly);
        this._logger.LogDebug(string.Format("Конец регистрации сборки {0}", gardalorAssembly.Name));
    }

    public void RegisterModule(Type moduleType)
    {
        if (this._registratedTypes.Contains(moduleType))
        {
            throw new ServicesRegistrationException(string.Format("Произошло зацикливание при регистрации модуля {0}.", moduleType.FullName));
        }

        if (moduleType.IsAbstract || moduleType.IsInterface)
        {
            throw new ServicesRegistrationException(string.Format("Модуль {0} является абстракным и не может быть зарегистрирован.", moduleType.FullName));
        }

        this._logger.LogDebug(string.Format("Начало регистрации модуля {0}", moduleType.FullName));

        // Pumps pending Windows messages so the UI keeps responding during a long chain of
        // registrations. Other queued UI code can run at this point.
        Application.DoEvents();
        this._registratedTypes.Push(moduleType);

        IModule module;
        try
        {
            module = (IModule)Activator.CreateInstance(moduleType);
        }
        catch (Exception excep)
        {
            // The type was already pushed, so it is popped before throwing so that it is not later
            // reported as a false cycle.
            this._registratedTypes.Pop();
            throw new ServicesRegistrationException(
                    string.Format("Произошла ошибка во время создания экземпляра Модуля типа '{0}'.", moduleType.FullName) + " Возможно тип имеет конструктор не по умолчанию: ",
                    excep);
        }

        try
        {
            // Child registrations call back into this loader and push onto the same stacks. A
            // cycle exception thrown by them is caught below and logged instead of propagating.
            module.RegisterChildModules(this, this._environmentContext);
        }
        catch (Exception excep)
        {
            var result = string.Empty;

            var reflectionTypeLoadException = excep.InnerException as ReflectionTypeLoadException;
            if (reflectionTypeLoadException != null)
            {
                // Joins every loader exception after a ": " prefix, each followed by a newline.
                // With two loader errors A and B, the text is ": A", newline, "B", newline.
                result = reflectionTypeLoadException.LoaderExceptions
                    .Aggregate(": ", (current, excep2) => current + excep2 + Environment.NewLine);
            }
            else if (excep is MissingMethodException)
            {
                // The message text attributes a MissingMethodException to a version mismatch
                // between the executing assembly and the module's assembly.
                result = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }

            LogHost.LogException(excep, string.Format("Fail registrate submodules in module: {0}{1}.", moduleType.FullName, result));
        }

        try
        {
            // Runs even when child registration failed, because each phase catches its own
            // exceptions and so cannot block the next one.
            module.RegisterDependencies(this._serviceRegistrator, this._environmentContext);
        }
        catch (Exception excep)
        {
            var result = string.Empty;
            if (excep is MissingMethodException)
            {
                result = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }

            LogHost.LogException(excep, string.Format("Ошибка во время регистрации сервисов в модуле {0}{1}.", moduleType.FullName, result));
        }

        try
        {
            module.RegisterDelegates(this._requestProcessorRegistrator, this._environmentContext);
        }
        catch (Exception excep)
        {
            var result = string.Empty;
            if (excep is MissingMethodException)
            {
                result = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }

            LogHost.LogException(excep, string.Format("Ошибка во время регистрации обработчиков событий в модуле {0}{1}.", moduleType.FullName, result));
        }

        // Reached on every path after the push that gets past module creation, because the phases above never throw.
        this._registratedTypes.Pop();
        this._logger.LogDebug(string.Format("Конец регистрации модуля {0}", moduleType.FullName));
    }
}
