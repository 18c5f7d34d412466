/*
 * Drives registration modules through their stages, either one module type at a time or by
 * scanning an assembly for module types, and gives each stage its own registry. A module's
 * RegisterModules stage receives this registrar, so modules can register further modules or
 * assemblies recursively. Two stacks record what is in progress, so recursion that loops back is
 * reported as an error instead of repeating. Failures inside a module's stages are logged and the
 * remaining stages still run, while cycles and instance-creation failures are thrown as
 * ServicesRegistrationException. After each scanned assembly, AssemblyRegistered is raised with
 * its loaded assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Gardalor;
using Gardalor.Core;

/// <summary>
/// The registrator contains functions related to registering 
/// the services, handlers and modules of the assembly.
/// </summary>
internal class ModuleRegistrar2 : IDisposable, IComponentRegistry
{
    #region Fields

    /// <summary>
    /// Each of these registries is passed to exactly one module stage in RegisterModule; the
    /// environment is passed to every stage.
    /// </summary>
    private readonly IServiceContainer _serviceRegistrator;
    private readonly IMessageBus _requestProcessorRegistrator;
    private readonly IDependencyContainer _requestControllerRegistrator;
    private readonly IRestResolverRegistry _restResourcesResolversRegistrator;
    private readonly IMcLogger _logger;
    private readonly IEnvironment _environmentContext;

    /// <summary>
    /// Assemblies whose factory scan is currently running, with the innermost on top; used only for
    /// cycle detection.
    /// </summary>
    private readonly Stack<IGardalorAssembly> _assemblyStack;
    /// <summary>
    /// Module types that are currently between the push and the pop in RegisterModule; finding one
    /// here again means a module indirectly registers itself.
    /// </summary>
    private readonly Stack<Type> _moduleStack;
    /// <summary>
    /// Module types that have entered RegisterModule past its checks; factory scans skip them, so a
    /// module found again by a later scan is not registered twice.
    /// </summary>
    private readonly HashSet<Type> _registeredModules = new HashSet<Type>();

    #endregion

    #region Events

    /// <summary>
    /// Raised with the scanned assembly's LoadedAssembly after all of its modules were processed,
    /// including when some of them failed.
    /// </summary>
    public event Action<Assembly> AssemblyRegistered;

    #endregion

    #region Constructors and destructor

    public ModuleRegistrar2(IServiceContainer serviceRegistrator, IMessageBus requestProcessorRegistrator,
        IDependencyContainer requestControllerRegistrator, IMcLogger logger, IEnvironment environmentContext,
        IRestResolverRegistry restResourcesResolversRegistrator)
    {
        // All six dependencies are required; a null one throws before any field is set.
        if (serviceRegistrator == null) throw new System.ArgumentNullException(nameof(serviceRegistrator));
        if (requestProcessorRegistrator == null) throw new System.ArgumentNullException(nameof(requestProcessorRegistrator));
        if (requestControllerRegistrator == null) throw new System.ArgumentNullException(nameof(requestControllerRegistrator));
        if (restResourcesResolversRegistrator == null) throw new System.ArgumentNullException(nameof(restResourcesResolversRegistrator));
        if (logger == null) throw new System.ArgumentNullException(nameof(logger));
        if (environmentContext == null) throw new System.ArgumentNullException(nameof(environmentContext));
        _serviceRegistrator = serviceRegistrator;
        _requestProcessorRegistrator = requestProcessorRegistrator;
        _requestControllerRegistrator = requestControllerRegistrator;
        _restResourcesResolversRegistrator = restResourcesResolversRegistrator;
        _logger = logger;
        _environmentContext = environmentContext;

        _assemblyStack = new Stack<IGardalorAssembly>();
        _moduleStack = new Stack<System.Type>();

        // Default implementation; any module may replace it with its own registration.
        _serviceRegistrator.RegisterService<IRequestBuilderService, ProtocolVersionChecker>();
    }

    #endregion

    #region Implementation of IDisposable

    /// <summary>
    /// Only detaches event subscribers; the registries passed in are not disposed here.
    /// </summary>
    public void Dispose()
    {
        AssemblyRegistered = null;
    }

    #endregion

    /// <summary>
    /// Registers exactly TModule, without a scan; unlike the factory loop, a
    /// ServicesRegistrationException from RegisterModule reaches the caller.
    /// </summary>
    public void RegisterComponent<TModule>()
        where TModule : RegistrationModule
    {
        RegisterModule(typeof (TModule));
    }

    public void RegisterComponentWithFactory<TModule>(IGardalorAssembly gardalorAssembly)
        where TModule : RegistrationModule
    {
        if (gardalorAssembly == null)
            throw new System.ArgumentNullException(nameof(gardalorAssembly));

        // The assembly is already being scanned further up the call chain, for example when one of
        // its modules asks to scan the same assembly again; continuing would loop.
        if (_assemblyStack.Contains(gardalorAssembly))
        {
            throw new ServicesRegistrationException("Colding occurred when checking the assembly " + gardalorAssembly.Name + ".");
        }

        _logger.LogDebug("Start registration modules " + typeof (TModule).Name +
                         " From the assembly " + gardalorAssembly.Name);

        _assemblyStack.Push(gardalorAssembly);

        // Each module is registered on its own; a registration error is logged and the loop moves
        // on to the next module, so one bad module does not stop the rest of the assembly.
        // The program's parts now build into one assembly, so a factory skips the modules that are
        // registered already or being registered, the generic ones that need type arguments, and
        // the program's own modules: the root names each of them, and a scan of the program would
        // also start the other roots (the test setups) and modules before the module naming them.
        foreach (Type type in gardalorAssembly.GetTypesMatching<TModule>().Where(type => !type.IsAbstract && !type.IsInterface
                     && !type.ContainsGenericParameters && !_registeredModules.Contains(type)
                     && type.Assembly != typeof(RegistrationModule).Assembly))
            try
            {
                RegisterModule(type);
            }
            catch (ServicesRegistrationException e)
            {
                _logger.LogException(e,
                    "Error during the registration of the module '" + type.Name + "' From the assembly '" + gardalorAssembly.Name + "'.");
            }

        // Popped before the event is raised, so handlers see the stack as it was before this scan.
        _assemblyStack.Pop();
        AssemblyRegistered?.Invoke(gardalorAssembly.LoadedAssembly);

        _logger.LogDebug("End of the registration of the assembly " + gardalorAssembly.Name);
    }

    /// <summary>
    /// Stages run in a fixed order: create the instance, RegisterModules with this registrar,
    /// RegisterServices, PrepareModuleRegistration, PrepareServiceRegistration,
    /// CompleteRegistration. Nested modules started in the second stage finish all their stages
    /// before this module's services are registered.
    /// </summary>
    public void RegisterModule(Type moduleType)
    {
        // Example: module A registers B, and B registers A; the second call finds A on the stack
        // and throws instead of recursing.
        if (_moduleStack.Contains(moduleType))
        {
            throw new ServicesRegistrationException("Calculation occurred when registering the module " + moduleType.FullName + ".");
        }
        // Activator cannot create abstract or interface types, so they are rejected before any
        // state changes.
        if (moduleType.IsAbstract || moduleType.IsInterface)
            throw new ServicesRegistrationException("Module " + moduleType.FullName + " It is abstract and cannot be registered.");

        _logger.LogDebug("Start registration module " + moduleType.FullName);
        // Lets the Windows Forms message loop handle pending messages before each module.
        System.Windows.Forms.Application.DoEvents();
        // Pushed only after the checks, so the throws above leave the stack unchanged. A throw
        // from CreateInstance below takes the type off the stack again.
        _moduleStack.Push(moduleType);
        // Recorded before the module runs, so a scan started from inside its own stages does not
        // pick it up again.
        _registeredModules.Add(moduleType);

        RegistrationModule module;
        try
        {
            // CreateInstance uses the parameterless constructor; without one it throws, and that
            // is reported below as a registration error.
            module = (RegistrationModule) System.Activator.CreateInstance(moduleType);
        }
        catch (System.Exception e)
        {
            _moduleStack.Pop();
            throw new ServicesRegistrationException("An error occurred while creating an instance of the type module" +
                                              moduleType.FullName + "'. It is possible that the type has a designer not by default: ", e);
        }

        try
        {
            // From here on, every stage failure is logged and swallowed, so a failing stage stops
            // neither the later stages nor the pop at the end.
            module.RegisterModules(this, _environmentContext);
        }
        catch (System.Exception e)
        {
            string excepMsg = string.Empty;
            // When the inner exception is a ReflectionTypeLoadException, each of its loader
            // exceptions is appended, one per line, after a leading ': '; two loader exceptions A
            // and B give ": A", newline, "B", newline.
            var exep = e.InnerException as System.Reflection.ReflectionTypeLoadException;
            if (exep != null)
            {
                excepMsg = exep.LoaderExceptions.Aggregate(": ", (current, excep)
                    => current + excep + System.Environment.NewLine);
            }
            else if (e is System.MissingMethodException)
            {
                // A MissingMethodException is reported as a version mismatch between the running
                // assembly and the module's assembly.
                excepMsg = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            }
            LogHost.LogException(e,
                "Fail registrate submodules in module: " + moduleType.FullName + excepMsg + ".");
        }

        try
        {
            // Each stage has its own try block, so an error here does not skip the handler,
            // controller or REST stages.
            module.RegisterServices(_serviceRegistrator, _environmentContext);
        }
        catch (System.Exception e)
        {
            string excepMsg = string.Empty;
            if (e is System.MissingMethodException)
                excepMsg = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            LogHost.LogException(e,
                "Error during registration of services in the module " + moduleType.FullName + excepMsg + ".");
        }

        try
        {
            module.PrepareModuleRegistration(_requestProcessorRegistrator, _environmentContext);
        }
        catch (System.Exception e)
        {
            string excepMsg = string.Empty;
            if (e is System.MissingMethodException)
                excepMsg = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            LogHost.LogException(e,
                "Error during the registration of event handlers in the module " + moduleType.FullName + excepMsg + ".");
        }

        try
        {
            module.PrepareServiceRegistration(_requestControllerRegistrator,_environmentContext);
        }
        catch (System.Exception e)
        {
            string excepMsg = string.Empty;
            if (e is System.MissingMethodException)
                excepMsg = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            LogHost.LogException(e,
                "Error during the registration of controllers in the module " + moduleType.FullName + excepMsg + ".");
        }

        try
        {
            module.CompleteRegistration(_restResourcesResolversRegistrator, _environmentContext);
        }
        catch (System.Exception e)
        {
            string excepMsg = string.Empty;
            if (e is System.MissingMethodException)
                excepMsg = ": Inconsistency between the version of the executing assembly and the assembly storing the specified module.";
            LogHost.LogException(e,
                "The error occurred while registering REST resource resolveers in module \"" + moduleType.FullName + "\". Details: " + excepMsg + ".");
        }

        // Reached for every module whose instance was created, since all stage exceptions are
        // caught above.
        _moduleStack.Pop();
        _logger.LogDebug("End of the registration of the module " + moduleType.FullName);
    }
}
