using System;
using System.Collections.Generic;
using Gardalor.Events;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Base of every event a channel, the server or a plugin raises. The time is taken in UTC when
    /// the event is made; the archive and the unified log read and restore EventTime and Comment.
    /// </summary>
    [Serializable]
    public abstract class RawEvent
    {
        protected RawEvent()
        {
            EventTime = DateTime.UtcNow;
        }

        public DateTime EventTime { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Text of the event for the unified log; names held by id are resolved through the
        /// converter. An event that says nothing beyond its name gives an empty text.
        /// </summary>
        public virtual EventTextDescription GetDescription(IToStringConverter converter)
        {
            return new EventTextDescription(new List<ExtendedText>());
        }

        /// <summary>
        /// Data a plugin hands on with its event; an event without attachments gives null.
        /// </summary>
        public virtual object GetAttachments()
        {
            return null;
        }
    }
}
