/*
 * Reads the XML IoC file that describes external plugins and keeps only the entries whose
 * conditions hold. Load parses each Plugin element into a PluginElement with its file name, its
 * conditions and an optional registry-based dynamic path. FilterPlugins then drops entries whose
 * dynamic path resolves to nothing and entries that the supplied IConditionChecker rejects.
 * Parsing is eager and stops at the first malformed entry. IocFile wraps any exception thrown here
 * in a GardalorException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

// ReSharper disable once CheckNamespace - сознательно лишний namespace для сокращения полного имени класса
namespace Gardalor.Core.ExternalPlugins
{
    /// <summary>
    /// IoC файл, предназначенный для хранения настроек для регистрации внешних плагинов.
    /// </summary>
    internal class PluginsConfig
    {
        /// <summary>
        /// Перечисление описаний плагинов, из которых нужно сформировать итоговый набор плагинов, исходя из result условий и path динамических данных.
        /// </summary>
        public IEnumerable<PluginElement> Plugins { get; private set; }

        /// <summary> Конструктор IoC файла </summary>
        /// <param name="pluginsElements">Перечисление описаний плагинов, из которых нужно сформировать итоговый набор плагинов, исходя из result условий и path динамических данных.</param>
        public PluginsConfig(IEnumerable<PluginElement> pluginsElements)
        {
            // Load always passes a list here, and an empty file yields an empty sequence rather
            // than null.
            if (pluginsElements == null)
            {
                throw new ArgumentNullException(nameof(pluginsElements));
            }

            Plugins = pluginsElements;
        }

        /// <summary> Создание экземпляра класса по пути до файла и условиям выставленным на динамические данные </summary>
        /// <param name="xmlFile">Полный путь к IoC файлу</param>
        /// <param name="conditionChecker">Check динамических данных на result</param>
        public static PluginsConfig Load(string xmlFile, IConditionChecker conditionChecker)
        {
            if (xmlFile == null)
            {
                throw new ArgumentNullException(nameof(xmlFile));
            }

            if (conditionChecker == null)
            {
                throw new ArgumentNullException(nameof(conditionChecker));
            }

            // The root element may have any name; only its direct Plugin children are read.
            var document = XElement.Parse(File.ReadAllText(xmlFile));
            // ParsePlugins materialises the array, so a missing FileName attribute or a malformed
            // child throws inside Load rather than later while the result is enumerated.
            var plugins = ParsePlugins(document, "Plugin");
            var filteredPlugins = FilterPlugins(plugins, conditionChecker);
            
            return new PluginsConfig(filteredPlugins);
        }

        private static IEnumerable<PluginElement> FilterPlugins(IEnumerable<PluginElement> pluginDescriptions, IConditionChecker conditionChecker)
        {
            var result = new List<PluginElement>();
            foreach (var pluginDescription in pluginDescriptions)
            {
                var conditions = pluginDescription.Conditions;
                var dynamicPath = pluginDescription.DynamicPath;
                // An entry without DynamicPath skips this test and is decided by its conditions
                // alone.
                if (dynamicPath != null)
                {
                    // The double negation drops the entry when the registry value is null, empty
                    // or whitespace; reading Value queries the registry on each access, and
                    // IocFile reads it again when building paths.
                    if (!string.IsNullOrWhiteSpace(dynamicPath.Value) == false)
                        continue;
                }
                // Conditions are only checked for entries that survived the dynamic-path test, and
                // a true result keeps the entry.
                if (conditionChecker.Check(conditions))
                {
                    result.Add(pluginDescription);
                }
            }

            return result;
        }

        private static PluginConditions ParseConditions(XElement element, string conditionsElementName)
        {
            XElement conditionsElement = element.Element(conditionsElementName);
            // Without a Conditions element, PluginConditions.Empty is used, so the checker decides
            // whether an unconditioned plugin passes.
            if (conditionsElement == null)
                return PluginConditions.Empty;

            var conditions = new PluginConditions();
            List<XElement> conditionsXElements = new List<XElement>(conditionsElement.Elements());
            foreach (var conditionElement in conditionsXElements)
            {
                // Element names are compared case-insensitively, and names matching none of the
                // four kinds are silently ignored.
                if (conditionElement.Name.ToString().Equals("FileExists", StringComparison.InvariantCultureIgnoreCase))
                {
                    conditions.FilesExist.Add(conditionElement.Value);
                    continue;
                }
                if (conditionElement.Name.ToString().Equals("RegistryValueExists", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Both KeyName and ValueName children are required; if either is missing,
                    // reading .Value on null throws NullReferenceException.
                    conditions.RegistryValues.Add(new RegistryValueCondition
                    {
                        KeyName = conditionElement.Element("KeyName").Value,
                        ValueName = conditionElement.Element("ValueName").Value
                    });
                    continue;
                }
                if (conditionElement.Name.ToString().Equals("OSType", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Enum.Parse is case-sensitive by default and throws on an unknown name; a
                    // repeated OSType element overwrites the earlier one.
                    conditions.OsType = (OsTypeCondition) Enum.Parse(typeof(OsTypeCondition), conditionElement.Value);
                    continue;
                }
                if (conditionElement.Name.ToString().Equals("AppType", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Same rules as OSType: the value must match an AppTypeCondition member
                    // exactly, and the last one wins.
                    conditions.AppType = (AppTypeCondition)Enum.Parse(typeof(AppTypeCondition), conditionElement.Value);
                    continue;
                }
            }
            return conditions;
        }

        private static IEnumerable<PluginElement> ParsePlugins(XElement document, string pluginElementName)
        {
            return document.Elements(pluginElementName).Select(element =>
                new PluginElement(
                    fileName: element.Attribute("FileName").Value,
                    conditions: ParseConditions(element, "Conditions"),
                    dynamicFileNamePath: ParseDynamicPath(element)
                )).ToArray();
        }

        private static RegistryPath ParseDynamicPath(XElement element)
        {
            var dynamicPathElement = element.Element("DynamicPath");
            if (dynamicPathElement == null)
                return null;
            
            var registryPathElement = dynamicPathElement.Element("RegistryPath");
            // Once DynamicPath is present, RegistryPath with both KeyName and ValueName is
            // mandatory; a missing element throws when .Value is read.
            var keyName = registryPathElement.Element("KeyName").Value;
            var valueName = registryPathElement.Element("ValueName").Value;
            return new RegistryPath(keyName, valueName);
        }
    }
}
