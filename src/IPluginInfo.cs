/*
 * Plugin description service exposing a name, a version string, a category and an int priority.
 */
using System;
using System.ServiceModel;
using Gardalor;

public interface IPluginInfo: IService
{
    String Name { get; }
    String Version { get; }
    String Category { get; }
    int Priority { get; }
}
