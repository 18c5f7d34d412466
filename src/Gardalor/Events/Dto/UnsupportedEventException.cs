using System;

namespace Gardalor.Events.Dto
{
    /// <summary>
    /// Thrown by an IEventToDtoConverter given an event of a type it does not convert.
    /// </summary>
    public class UnsupportedEventException : Exception
    {
        public UnsupportedEventException()
            : base("The event is not of a type this converter handles.")
        {
        }
    }
}
