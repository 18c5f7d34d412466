using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Marks an event or initiator field that the archive saves and scenarios can test. Order
    /// places the field among the event's columns; IsIndexable asks for a database index on it;
    /// IsUnifiedLogField also writes it to the unified log.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class EventFieldSaveableOrScenariesUsable : Attribute
    {
        public EventFieldSaveableOrScenariesUsable()
        {
            Order = -1;
        }

        public EventFieldSaveableOrScenariesUsable(int order, bool useInDataBaseAssociatedField, bool isUnifiedLogField = false)
        {
            Order = order;
            IsIndexable = useInDataBaseAssociatedField;
            IsUnifiedLogField = isUnifiedLogField;
        }

        public int Order { get; private set; }

        public bool IsIndexable { get; private set; }

        public bool IsUnifiedLogField { get; private set; }

        /// <summary>
        /// The name that another version's event classes give Order.
        /// </summary>
        public int FieldID
        {
            get { return Order; }
            set { Order = value; }
        }

        public bool SpecifySerializationTypeExplicitly { get; set; }

        public bool SetAsOptional { get; set; }
    }
}
