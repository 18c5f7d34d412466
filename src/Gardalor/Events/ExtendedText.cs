namespace Gardalor.Events
{
    /// <summary>
    /// One part of an event's text in the unified log (see EventTextDescription).
    /// </summary>
    public class ExtendedText
    {
        public ExtendedText(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
