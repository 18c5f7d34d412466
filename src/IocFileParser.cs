using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Gardalor.Core.ExternalPlugins;

/// <summary>
/// Content of an IOC file (<see cref="PluginDescriptor"/>).
/// </summary>
class IocFileParser
{
    /// <summary>
    /// Plugins listed in the IOC file.
    /// </summary>
    public IEnumerable<PluginDescriptor> Plugins { get; private set; }

    /// <summary>
    /// Initializes <see cref="IocFileParser"/>.
    /// </summary>
    /// <param name="pluginsElements">Plugins listed in the file.</param>
    public IocFileParser(IEnumerable<PluginDescriptor> pluginsElements)
    {
        if (pluginsElements == null)
            throw new ArgumentNullException("pluginsElements");

        Plugins = pluginsElements;
    }

    /// <summary>
    /// Reads an .ioc XML file.
    /// </summary>
    /// <param name="xmlFile"> XML file. </param>
    public static IocFileParser Load(string xmlFile, PluginConditionChecker conditionChecker)
    {
        if (xmlFile == null)
            throw new ArgumentNullException("xmlFile");
        if (conditionChecker == null)
            throw new ArgumentNullException("conditionChecker");

        // Parse errors, a missing FileName attribute and an unknown OSType or AppType name all
        // throw from here; IocFile.LoadPlugins wraps them in a GardalorException.
        var pluginsElements = ReadElementsOfIocFile(XElement.Parse(File.ReadAllText(xmlFile)), "Plugin");
        return new IocFileParser(FilterPlugins(pluginsElements, conditionChecker));
    }

    /// <summary>
    /// Keeps the plugins whose conditions are met.
    /// </summary>
    private static IEnumerable<PluginDescriptor> FilterPlugins(IEnumerable<PluginDescriptor> instances, PluginConditionChecker conditionChecker)
    {
        var filteredInstances = new List<PluginDescriptor>();
        foreach (var pluginElement in instances)
        {
            //Check whether this instance is used
            var conditions = pluginElement.Conditions;
            var dynamicPath = pluginElement.EnvironmentVariable;
            // A plugin with a DynamicPath whose registry value is missing or blank is dropped
            // before its conditions are checked, since its file location cannot be built.
            if (dynamicPath != null && string.IsNullOrWhiteSpace(dynamicPath.Value))
                continue;

            // A plugin without a Conditions element gets PluginConditions.Empty, so what it keeps
            // depends only on how MeetsConditions treats an empty set.
            if (conditionChecker.MeetsConditions(conditions))
                filteredInstances.Add(pluginElement);
        }

        // The result is a materialized list, so registry reads and condition checks run once per
        // Load, not once per enumeration.
        return filteredInstances;
    }

    /// <summary>
    /// Reads the conditions of a plugin.
    /// </summary>
    /// <param name="parentContainer"> Plugin XML element. </param>
    /// <param name="elementName"> Name of the conditions element. </param>
    private static PluginConditions ReadConditions(XElement parentContainer, string elementName)
    {
        var conditionsIocElement = parentContainer.Element(elementName);
        // A missing Conditions element yields the shared Empty instance instead of a new, empty
        // one.
        if (conditionsIocElement == null)
            return PluginConditions.Empty;

        var conditions = new PluginConditions();

        var conditionsIocElements = new List<XElement>(conditionsIocElement.Elements());
        foreach (var conditionElement in conditionsIocElements)
        {
            // Element names match case-insensitively; unknown condition elements are ignored
            // without error.
            if (conditionElement.Name.ToString().Equals("FileExists", StringComparison.InvariantCultureIgnoreCase))
                conditions.RequiredFiles.Add(conditionElement.Value);

            else if (conditionElement.Name.ToString().Equals("RegistryValueExists", StringComparison.InvariantCultureIgnoreCase))
                conditions.RequiredEnvironmentVariables.Add(new EnvironmentVariableCondition
                                                    {
                                                        Name = conditionElement.Element("KeyName").Value,
                                                        Value = conditionElement.Element("ValueName").Value
                                                    });

            else if (conditionElement.Name.ToString().Equals("OSType", StringComparison.InvariantCultureIgnoreCase))
                conditions.OsType = (OsTypeCondition)Enum.Parse(typeof(OsTypeCondition), conditionElement.Value);

            else if (conditionElement.Name.ToString().Equals("AppType", StringComparison.InvariantCultureIgnoreCase))
                conditions.AppType = (AppTypeCondition)Enum.Parse(typeof(AppTypeCondition), conditionElement.Value);
        }
        
        return conditions;
    }

    /// <summary>
    /// Reads the plugin elements of an IOC file.
    /// </summary>
    /// <param name="xmlIocRootNode"> Root element. </param>
    /// <param name="elementName"> Name of the plugin elements. </param>
    private static IEnumerable<PluginDescriptor> ReadElementsOfIocFile(XElement xmlIocRootNode, string elementName)
    {
        // ToArray parses every Plugin element immediately, so a bad element fails the whole Load
        // before any filtering.
        return xmlIocRootNode.Elements(elementName).Select(
            element => new PluginDescriptor(element.Attribute("FileName").Value, ReadConditions(element, "Conditions"), ReadDynamicPath(element))).ToArray();
    }

    /// <summary>
    /// Reads the <see cref="DynamicRegistryPath"/> of a plugin.
    /// </summary>
    /// <param name="parentElement"> Plugin XML element. </param>
    private static DynamicRegistryPath ReadDynamicPath(XElement parentElement)
    {
        var dynamicPathElement = parentElement.Element("DynamicPath");
        if (dynamicPathElement == null)
            return null;

        // A DynamicPath without RegistryPath, KeyName or ValueName throws NullReferenceException.
        var xElement = dynamicPathElement.Element("RegistryPath");
        var keyName = xElement.Element("KeyName").Value;
        var valueName = xElement.Element("ValueName").Value;
        return new DynamicRegistryPath(keyName, valueName);
    }
}
