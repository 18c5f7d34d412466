/*
 * Generic EventArgs subclasses that carry one, two or three typed values to event handlers, each
 * set once in the constructor and exposed as a public readonly field.
 */
using System;

namespace Gardalor
{
    /// <summary>
    /// One-value form of the same pattern.
    /// </summary>
    public class EventArg<T1> : EventArgs
    {
        public readonly T1 Value;
        public EventArg(T1 param1)
        {
            Value = param1;
        }
    }

    /// <summary>
    /// Two values, named Parameter1 and Parameter2 rather than Value as in the single-value form.
    /// </summary>
    public class EventArg<T1, T2> : EventArgs
    {
        public readonly T1 Parameter1;
        public readonly T2 Parameter2;
        public EventArg(T1 param1, T2 param2)
        {
            Parameter1 = param1;
            Parameter2 = param2;
        }
    }

    public class EventArg<T1, T2, T3> : EventArgs
    {
        public readonly T1 Parameter1;
        public readonly T2 Parameter2;
        public readonly T3 Parameter3;
        public EventArg(T1 param1, T2 param2, T3 param3)
        {
            Parameter1 = param1;
            Parameter2 = param2;
            Parameter3 = param3;
        }
    }
}
