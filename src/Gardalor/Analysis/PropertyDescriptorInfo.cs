using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// A registered plugin type and what its attributes say of it (PluginHost's tables).
    /// </summary>
    public class PropertyDescriptorInfo
    {
        public string Name { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsRequired { get; set; }

        public Type ValueType { get; set; }
    }
}
