using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Index of a moving object that interactive search compares. A plugin registers its own
    /// subclass with PluginHost.RegisterIndex; the host creates it with its parameterless
    /// constructor and fills it from the stored bytes.
    /// </summary>
    public abstract class MotionObjectIndex
    {
        /// <summary>
        /// Identifies the index format, so only indexes of one format are compared.
        /// </summary>
        public abstract Guid FormatId { get; }

        /// <summary>
        /// Fills the index from its serialized form; false when the data cannot be read.
        /// </summary>
        public abstract bool Deserialize(byte[] data);

        public abstract PossibleClasses GetObjectClass();

        /// <summary>
        /// Subtype within the object class; 0 when there is none.
        /// </summary>
        public abstract int GetObjectSubClass();
    }
}
