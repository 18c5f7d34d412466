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
    /// T1 : T0 makes the compiler reject an implementation type that cannot be assigned to the
    /// service type it is registered under.
    /// </summary>
    void RegisterService<T0, T1>() where T0 : Gardalor.IService where T1 : T0;
    void RegisterInstance<T0>(T0 p0) where T0 : Gardalor.IService;
    /// <summary>
    /// This registration has the same constraints as RegisterService, and adds the plugin assembly
    /// as a parameter.
    /// </summary>
    void RegisterWithConfig<T0, T1>(PluginAssembly p0) where T0 : Gardalor.IService where T1 : T0;
    
}
