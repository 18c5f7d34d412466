using System.Collections.Generic;

namespace Gardalor.Events
{
    /// <summary>
    /// The text of an event in the unified log, as parts that the client shows one after another.
    /// </summary>
    public class EventTextDescription
    {
        public EventTextDescription(string text)
            : this(new List<ExtendedText> { new ExtendedText(text) })
        {
        }

        public EventTextDescription(List<ExtendedText> texts)
        {
            Texts = texts;
        }

        public List<ExtendedText> Texts { get; private set; }
    }
}
