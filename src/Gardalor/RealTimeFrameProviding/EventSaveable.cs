using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event type as kept by the archive: how, under which table name and how often it
    /// comes. PluginHost reads it when it registers the type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EventSaveable : Attribute
    {
        /// <summary>
        /// The other form names the event's archive type and frequency by LowLevelType and
        /// SavingFrequency and gives no table name.
        /// </summary>
        public EventSaveable(EventSaveMode saveMode)
            : this(saveMode, null)
        {
        }

        public EventSaveable(EventSaveMode saveMode, string databaseUniqueName, EventGenerationFrequency generationFrequency = EventGenerationFrequency.Normal)
        {
            SaveMode = saveMode;
            DatabaseUniqueName = databaseUniqueName;
            GenerationFrequency = generationFrequency;
        }

        public EventSaveMode SaveMode { get; private set; }

        public string DatabaseUniqueName { get; private set; }

        public EventGenerationFrequency GenerationFrequency { get; private set; }

        public EventTypes LowLevelType { get; set; }

        public EventGenerationFrequency SavingFrequency
        {
            get { return GenerationFrequency; }
            set { GenerationFrequency = value; }
        }
    }
}
