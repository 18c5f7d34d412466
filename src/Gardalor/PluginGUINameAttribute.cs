using System;

namespace Gardalor
{
    /// <summary>
    /// A plugin class's name as the user sees it (analysts, event processors and their configurators).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PluginGUINameAttribute : Attribute
    {
        public PluginGUINameAttribute(string guiName)
        {
            GUIName = guiName;
        }

        public string GUIName { get; private set; }
    }
}
