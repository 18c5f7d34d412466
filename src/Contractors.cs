/*
 * Defines setup steps that each take part in three phases. Register subscribes or publishes
 * further steps on the event bus, Configure binds services into the registry, and the optional
 * Shutdown adds components to the component registry. RootStep publishes StepKeys.Root, and
 * CoreComponentsStep subscribes the platform, web and product-type steps. PlatformStep publishes
 * an OS-specific key, and ProductTypeStep publishes a component registration read from a file. The
 * desktop and service steps hand all three phases to a StepHost.
 */
using System;
using System.IO;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer;
using Gardalor.Config;

public abstract class SetupStep {
    public abstract void Register(IEventBus eventBus, StepEnvironment environment);
    public abstract void Configure(IServiceRegistry registry, StepEnvironment environment);

    /// <summary>
    /// Set once, from LoggerProvider.Logger; the private setter keeps subclasses from replacing it.
    /// </summary>
    private IMcLogger _logger;

    protected IMcLogger Logger {
        get {
            return _logger;
        }
        private set {
            _logger = value;
        }
    }

    /// <summary>
    /// Base constructors run before subclass constructors, so Logger is already set when derived
    /// constructors pass it to StepHost.
    /// </summary>
    protected internal SetupStep() {
        Logger = LoggerProvider.Logger;
    }
    /// <summary>
    /// The default does nothing, so only overriding steps contribute at shutdown.
    /// </summary>
    public virtual void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
    }
}
/// <summary>
/// Differs from PrimaryDesktopStep only in its flags: same host key, but marked secondary rather
/// than primary.
/// </summary>
public sealed class DesktopStep : SetupStep {
    private readonly StepHost _host;
    public DesktopStep() {
        StateFlags flags = new StateFlags() {
            IsPrimary = false,
            IsSecondary = true
        };
        _host = new StepHost(Logger, StepKeys.Hosts.Desktop, flags);
    }
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        _host.Register(eventBus);
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        _host.Configure(registry);
    }
    public override void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
        _host.Shutdown(registry);
    }
}
public sealed class PrimaryDesktopStep : SetupStep {
    private readonly StepHost _host;
    public PrimaryDesktopStep() {
        StateFlags flags = new StateFlags() {
            IsPrimary = true,
            IsSecondary = false
        };
        _host = new StepHost(Logger, StepKeys.Hosts.Desktop, flags);
    }
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        _host.Register(eventBus);
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        _host.Configure(registry);
    }
    public override void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
        _host.Shutdown(registry);
    }
}

/// <summary>
/// Its whole role is to pull in three other steps; Configure is empty.
/// </summary>
public class CoreComponentsStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        eventBus.Subscribe<PlatformStep>();
        eventBus.Subscribe<WebComponentsStep>();
        eventBus.Subscribe<ProductTypeStep>();
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
    }
}
public class ServiceComponentsStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        eventBus.Subscribe<ClosingQueryStep>();
    }

    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        // Uses the real camera stream provider and starts the monitor's check timer.
        // WebComponentsStep binds a null source and default settings instead.
        registry.Bind<ICameraStreamsSource, CameraStreamsProvider>();
        var settings = new ServicesMonitorSettings {
            StartCheckTimer = true,
        };
        registry.Register<IServicesMonitorSettings>(settings);
    }

    public ServiceComponentsStep() {
    }
}
public class WebComponentsStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        eventBus.Subscribe<ClosingQueryStep>();
    }

    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        registry.Bind<ICameraStreamsSource, NullCameraStreamsSource>();
        registry.Register<IServicesMonitorSettings>(new ServicesMonitorSettings());
    }
}
public class ClosingQueryStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        registry.Bind<IArchiveSyncService, ArchiveSyncService>();
        registry.Register<ICaptionedService>(new CaptionedService());
    }
    public override void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
        // The request processor is registered only in the shutdown phase, not during Configure.
        registry.RegisterComponent<ClosingQueryRequestProcessor>();
    }
}
public sealed class ServiceStep : SetupStep {
    private readonly StepHost _host;
    public ServiceStep() {
        // Unlike the desktop steps, no StateFlags are passed here.
        _host = new StepHost(Logger, StepKeys.Hosts.Service);
    }
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        _host.Register(eventBus);
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
        _host.Configure(registry);
    }
    public override void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
        _host.Shutdown(registry);
    }
}
public class RootStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        eventBus.Publish<SetupStep>(StepKeys.Root);
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
    }
}
public class ShutdownHandlerStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
    }
    public override void Shutdown(IComponentRegistry registry, StepEnvironment environment) {
        registry.RegisterHandler(StepKeys.ShutdownHandler);
    }
}

/// <summary>
/// An OS type that is neither Windows nor Linux publishes nothing.
/// </summary>
public class PlatformStep : SetupStep {
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        if (environment.OSType == OSType.Windows) {
            eventBus.Publish<SetupStep>(StepKeys.Windows);
        }
        if (environment.OSType == OSType.Linux) {
            eventBus.Publish<SetupStep>(StepKeys.Linux);
        }
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
    }


}

public class ProductTypeStep : SetupStep {
    private const string ProductTypeFileName = "ProductTypeServices.ioc";

    private string _productTypeFilePath;
    public override void Register(IEventBus eventBus, StepEnvironment environment) {
        // Set before the file is read, so the flag stays true even when reading the product type
        // fails.
        ServerIdentity.IsServer = true;
        string registrationFileName;
        try {
            // Every failure, including the missing-file exception and an empty file, is rethrown
            // wrapped with a message saying the product type could not be determined.
            registrationFileName = ReadProductType();
        } catch (Exception e) {
            throw new GardalorException("Не удалось узнать тип продукта.", e);
        }
        // The name read from the file is resolved against the executable's directory.
        var iocProvider = new ComponentRegistration(Path.Combine(ExeConfig.ExeDirectory, registrationFileName));
        eventBus.Publish<SetupStep>(iocProvider);
    }
    public override void Configure(IServiceRegistry registry, StepEnvironment environment) {
    }
    private string ReadProductType() {
        _productTypeFilePath = Path.Combine(ExeConfig.ExeDirectory, ProductTypeFileName);
        if (!File.Exists(_productTypeFilePath)) {
            throw new GardalorException("Файл, идентифицирующий тип продукта, не был найден. Приложение не может запуститься.");
        }
        // Only the first line is used, with surrounding whitespace trimmed; an empty file throws
        // an index exception here.
        return File.ReadAllLines(_productTypeFilePath)[0].Trim();
    }
}
