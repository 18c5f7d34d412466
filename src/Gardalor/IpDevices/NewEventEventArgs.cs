using System;

namespace Gardalor.IpDevices
{
    /// <summary>
    /// An event that a device raised; drivers hand on their RawEvent objects as they are.
    /// </summary>
    public class NewEventEventArgs : EventArgs
    {
        public NewEventEventArgs(object @event)
        {
            Event = @event;
        }

        public object Event { get; private set; }
    }
}
