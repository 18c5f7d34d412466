using Gardalor;
using Gardalor.Archiving;
using Gardalor.Archiving.InteractiveSearch;
using Gardalor.Config;
using Gardalor.RealTimeFrameProviding;
using System;
using System.Collections.Generic;
using System.Net;
using BotResult = BotResponseBase;

public interface IServiceRegistry
{
    /// <summary>
    /// TImplementation : TService makes the compiler reject an implementation type that cannot be assigned to the
    /// service type it is registered under.
    /// </summary>
    void RegisterService<TService, TImplementation>() where TService : Gardalor.IService where TImplementation : TService;
    void RegisterInstance<TService>(TService implementationInstance) where TService : Gardalor.IService;
    /// <summary>
    /// This registration has the same constraints as RegisterService, and adds the plugin assembly
    /// as a parameter.
    /// </summary>
    void RegisterWithConfig<TService, TImplementation>(PluginAssembly gardalorAssembly) where TService : Gardalor.IService where TImplementation : TService;
    
}
