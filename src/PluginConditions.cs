/*
 * Plain holder of plugin requirements. The lists start empty, so requirements left unset pass the
 * checker. Empty builds a fresh instance on each access, so changing one instance never affects
 * another.
 */
using System.Collections.Generic;
using Gardalor.Core.ExternalPlugins;

class PluginConditions
{
    public OsTypeCondition OsType;
    public AppTypeCondition AppType;
    public List<string> RequiredFiles = new List<string>();
    public List<EnvironmentVariableCondition> RequiredEnvironmentVariables = new List<EnvironmentVariableCondition>();
    public static PluginConditions Empty => new PluginConditions();
}
