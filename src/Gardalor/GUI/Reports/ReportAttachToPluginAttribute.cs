using System;

namespace Gardalor.GUI.Reports
{
    /// <summary>
    /// Binds a plugin report to the plugin that brings it: Value is the plugin's id as a guid
    /// string. ReportProvider offers the report only while that plugin is attached to a channel.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ReportAttachToPluginAttribute : Attribute
    {
        public ReportAttachToPluginAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
