using System;
using System.IO;
using Gardalor;
using Gardalor.ActiveDirectory;
using Gardalor.ClientServer;
using Gardalor.Config;

/// <summary>
/// Base for start-up steps: Register runs against the event bus, Configure against the service
/// registry, and Shutdown, which does nothing unless overridden, against the component registry.
/// </summary>
public abstract class SetupStep {
    public abstract void Register(IEventBus p0, StepEnvironment p1);
    public abstract void Configure(IServiceRegistry p0, StepEnvironment p1);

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
    /// Every step takes the shared logger at construction, so LoggerProvider.Logger must be set
    /// before any step is created.
    /// </summary>
    protected internal SetupStep() {
        Logger = LoggerProvider.Logger;
    }
    public virtual void Shutdown(IComponentRegistry a, StepEnvironment b) {
    }
}
public sealed class DesktopStep : SetupStep {
    private readonly StepHost _host;
    public DesktopStep() {
        // Secondary flags; PrimaryDesktopStep builds the same Desktop host with the flags
        // reversed, and only the flags differ between the two.
        StateFlags a = new StateFlags() {
            IsPrimary = false,
            IsSecondary = true
        };
        _host = new StepHost(Logger, StepKeys.Hosts.Desktop, a);
    }
    public override void Register(IEventBus a, StepEnvironment b) {
        _host.Register(a);
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        _host.Configure(a);
    }
    public override void Shutdown(IComponentRegistry a, StepEnvironment b) {
        _host.Shutdown(a);
    }
}
public sealed class PrimaryDesktopStep : SetupStep {
    private readonly StepHost _host;
    public PrimaryDesktopStep() {
        StateFlags a = new StateFlags() {
            IsPrimary = true,
            IsSecondary = false
        };
        _host = new StepHost(Logger, StepKeys.Hosts.Desktop, a);
    }
    public override void Register(IEventBus a, StepEnvironment b) {
        _host.Register(a);
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        _host.Configure(a);
    }
    public override void Shutdown(IComponentRegistry a, StepEnvironment b) {
        _host.Shutdown(a);
    }
}

public class CoreComponentsStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
        // Subscribes the platform, web and product type steps; each of these then publishes or
        // subscribes further steps of its own.
        a.Subscribe<PlatformStep>();
        a.Subscribe<WebComponentsStep>();
        a.Subscribe<ProductTypeStep>();
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
    }
}
public class ServiceComponentsStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
        // Service hosts and web hosts both pull in ClosingQueryStep, so its bindings exist in
        // either role.
        a.Subscribe<ClosingQueryStep>();
    }

    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        // Service role: real camera stream source, and the services monitor starts its check
        // timer.
        a.Bind<ICameraStreamsSource, CameraStreamsProvider>();
        var settings = new ServicesMonitorSettings {
            StartCheckTimer = true,
        };
        a.Register<IServicesMonitorSettings>(settings);
    }

    public ServiceComponentsStep() {
    }
}
public class WebComponentsStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
        a.Subscribe<ClosingQueryStep>();
    }

    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        // Web role: a null stream source and default monitor settings, with no check timer
        // requested.
        a.Bind<ICameraStreamsSource, NullCameraStreamsSource>();
        a.Register<IServicesMonitorSettings>(new ServicesMonitorSettings());
    }
}
public class ClosingQueryStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        a.Bind<IArchiveSyncService, ArchiveSyncService>();
        a.Register<ICaptionedService>(new CaptionedService());
    }
    public override void Shutdown(IComponentRegistry a, StepEnvironment b) {
        // Registers the closing query processor only at shutdown, not during Configure.
        a.RegisterComponent<ClosingQueryRequestProcessor>();
    }
}
public sealed class ServiceStep : SetupStep {
    private readonly StepHost _host;
    public ServiceStep() {
        _host = new StepHost(Logger, StepKeys.Hosts.Service);
    }
    public override void Register(IEventBus a, StepEnvironment b) {
        _host.Register(a);
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
        _host.Configure(a);
    }
    public override void Shutdown(IComponentRegistry a, StepEnvironment b) {
        _host.Shutdown(a);
    }
}
public class RootStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
        // Publishes the root step key; this is the entry point of the step tree.
        a.Publish<SetupStep>(StepKeys.Root);
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
    }
}
public class ShutdownHandlerStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
    }
    public override void Shutdown(IComponentRegistry a, StepEnvironment b) {
        a.RegisterHandler(StepKeys.ShutdownHandler);
    }
}

public class PlatformStep : SetupStep {
    public override void Register(IEventBus a, StepEnvironment b) {
        // Windows and Linux are checked separately, so an OS that is neither publishes no platform
        // step.
        if (b.OSType == OSType.Windows) {
            a.Publish<SetupStep>(StepKeys.Windows);
        }
        if (b.OSType == OSType.Linux) {
            a.Publish<SetupStep>(StepKeys.Linux);
        }
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
    }


}

public class ProductTypeStep : SetupStep {
    private const string ProductTypeFileName = "ProductTypeServices.ioc";

    private string _productTypeFilePath;
    public override void Register(IEventBus a, StepEnvironment b) {
        // Set before the product file is read, so the process is marked as a server even if
        // reading fails.
        ServerIdentity.IsServer = true;
        string a1;
        try {
            a1 = ReadProductType();
        } catch (Exception e) {
            // Any read failure, including a missing or empty file, is rewrapped so start-up stops
            // with one product type error.
            throw new GardalorException("Не удалось узнать тип продукта.", e);
        }
        // The first line of the file names a registration file in the executable directory; for
        // example "Video.ioc" resolves to that directory plus Video.ioc.
        var iocProvider = new ComponentRegistration(Path.Combine(ExeConfig.ExeDirectory, a1));
        a.Publish<SetupStep>(iocProvider);
    }
    public override void Configure(IServiceRegistry a, StepEnvironment b) {
    }
    private string ReadProductType() {
        _productTypeFilePath = Path.Combine(ExeConfig.ExeDirectory, ProductTypeFileName);
        if (!File.Exists(_productTypeFilePath)) {
            throw new GardalorException("Файл, идентифицирующий тип продукта, не был найден. Приложение не может запуститься.");
        }
        // Only the first line is used, trimmed; an empty file throws here when the line is
        // indexed.
        return File.ReadAllLines(_productTypeFilePath)[0].Trim();
    }
}
