using System;

namespace Gardalor
{
    /// <summary>
    /// A plugin class's name given by a localization key; it is translated before it is shown.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class PluginGUILocalizedNameAttribute : Attribute
    {
        public PluginGUILocalizedNameAttribute(string guiNameKey)
        {
            GUINameKey = guiNameKey;
        }

        public string GUINameKey { get; private set; }
    }
}
