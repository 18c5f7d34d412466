using System;

namespace Gardalor.Action_
{
    /// <summary>
    /// Where an action kind stands in the list shown to the user (lower comes first).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ActionGUIPriority : Attribute
    {
        public ActionGUIPriority(int priority)
        {
            Priority = priority;
        }

        public int Priority { get; private set; }
    }
}
