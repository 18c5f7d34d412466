using System;

/// <summary>
/// How the service registrar registers a service: one instance for all (the default when the
/// attribute is absent), a new one on every resolve, one per lifetime scope or one per request.
/// Put on the service interface or on its implementation; the implementation's wins.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = true)]
public sealed class ServiceRegModeAttribute : Attribute
{
    public enum Mode
    {
        Singleton,
        InstancePerResolve,
        InstancePerLifetimeScope,
        InstancePerRequest
    }

    public ServiceRegModeAttribute(Mode regMode)
    {
        RegMode = regMode;
    }

    public Mode RegMode { get; }
}
